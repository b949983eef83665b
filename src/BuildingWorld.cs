/*
 * Keeps the world's buildings and a discovery texture in step: it places, snaps and overlap-tests
 * buildings, queues their construction and deconstruction, and writes each building's discovery
 * state into one texture pixel per ground cell. Save writes the discovery grid, then every
 * building's type, pose and state, then both process queues as rounded positions; Load reads the
 * same order back and matches the queue positions to the buildings it just made. Setup and Load
 * each rebuild the discovery texture, so one of them must run before Save, Build or
 * setDiscoverymap touch it. Building placement and removal flatten or raise cells through
 * Ground.SetHeight, followed by UpdateMeshHeight. Overlap and neighbour tests use physics boxes on
 * buildingsmask and treat a collider's parent Building as its owner.
 */
using Steamworks;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BuildingWorld : MonoBehaviour
{
    public Ground ground;
    public QuestLog questlog;
    public WorldCursor cursor;
    /// <summary>
    /// buildingsmask limits overlap and neighbour boxes to building colliders; groundmask limits
    /// the downward rays that find the surface height.
    /// </summary>
    public LayerMask buildingsmask;
    public LayerMask groundmask;

    public GameObject PremadeHouse;
    public GameObject ResourceDepot;

    public Statistics stats;

    /// <summary>
    /// One pixel per ground cell. Alpha 0 marks undiscovered, grey (0.5, 0.5, 0.5) marks weakly
    /// discovered and (0.8, 1, 1) marks strongly discovered. Only Load and Setup create it.
    /// </summary>
    private Texture2D discoverymap;
    /// <summary>
    /// Receives the discovery texture through a shader property, so the map shows on screen once
    /// Apply uploads the pixel edits.
    /// </summary>
    public Material DiscoveryMap;

    /// <summary>
    /// Stream layout: width × height discovery codes, then a building count and one record per
    /// building, then the build queue and the deconstruct queue as counts plus rounded x,z pairs.
    /// Load reads the fields back in exactly this order.
    /// </summary>
    public void Save(BinaryWriter w)
    {
        for (int x = 0; x < ground.width; x++)
            for (int y = 0; y < ground.height; y++)
            {
                Color pixel = discoverymap.GetPixel(x, y);
                // Pixels are turned back into codes by alpha first, then blue. A weak pixel has
                // blue 0.5, below 0.75, so it gives 1. A strong pixel has blue 1, so it gives 2.
                if (pixel.a == 0)
                    w.Write(0);
                else
                if (pixel.b < 0.75)
                    w.Write(1);
                else
                    w.Write(2);
            }
        // Each building's position and yaw are rounded to whole numbers, so they must already be
        // snapped to the grid to survive a round trip. The blueprint held at the cursor is left out.
        Building[] buildings = System.Array.FindAll(FindObjectsOfType<Building>(), b => b.gameObject != cursor.blueprintInstance);
        // The count comes first so Load can size its array before reading records.
        w.Write(buildings.Length);
        foreach (Building building in buildings)
        {
            // Per-record order: type, x, z, yaw in whole degrees, discovery, recruitable, active,
            // processprogress. Load reads the same fields in the same order.
            w.Write((int)building.type);
            w.Write(Mathf.RoundToInt(building.transform.position.x));
            w.Write(Mathf.RoundToInt(building.transform.position.z));
            w.Write(Mathf.RoundToInt(building.transform.rotation.eulerAngles.y));
            w.Write((int)building.discovery);
            w.Write(building.recruitable);
            w.Write(building.active);
            w.Write(building.processprogress);
        }

        // Queued buildings are stored only by rounded x,z. If two buildings round to the same
        // spot, Load links the entry to whichever comes first in its array.
        w.Write(buildprocesses.Count);
        foreach (Building b in buildprocesses)
        {
            w.Write(Mathf.RoundToInt(b.transform.position.x));
            w.Write(Mathf.RoundToInt(b.transform.position.z));
        }
        w.Write(deconstructprocesses.Count);
        foreach (Building d in deconstructprocesses)
        {
            w.Write(Mathf.RoundToInt(d.transform.position.x));
            w.Write(Mathf.RoundToInt(d.transform.position.z));
        }
    }

    public void Load(BinaryReader r)
    {
        // Existing buildings are removed and both queues emptied before anything is read. The
        // queue matching below searches only the freshly loaded array, not the scene, so old
        // objects still awaiting destruction are never matched.
        foreach (Building building in FindObjectsOfType<Building>())
            Destroy(building.gameObject);
        deconstructprocesses.Clear();
        buildprocesses.Clear();

        discoverymap = new Texture2D(ground.width, ground.height);
        DiscoveryMap.SetTexture("Texture2D_1BAB8DE4", discoverymap);
        
        for (int x = 0; x < ground.width; x++)
            for (int y = 0; y < ground.height; y++)
            {
                // Codes 0, 1 and 2 give the same three colours that setDiscoverymap writes. Any
                // other code leaves the pixel at the texture's default.
                int value = r.ReadInt32();
                if(value == 0) discoverymap.SetPixel(x, y, new Color(1,1,1,0));
                if (value == 1) discoverymap.SetPixel(x, y, new Color(0.5f,0.5f,0.5f,1));
                if (value == 2) discoverymap.SetPixel(x, y, new Color(0.8f,1,1,1));
            }
        // A single Apply after the loop uploads every SetPixel at once.
        discoverymap.Apply();
        // Entries stay in file order, so the queue matching below sees buildings in saved order. A
        // slot is null when no prefab exists for the type.
        Building[] buildings = new Building[r.ReadInt32()];
        for (int i = 0; i < buildings.Length; i++)
        {
            Building.Type type = (Building.Type)r.ReadInt32();
            int x = r.ReadInt32();
            int y = r.ReadInt32();
            int angle = r.ReadInt32();
            Building bu = Instantiate(type, x, y, angle);
            if (bu != null)
            {
                bu.discovery = (Building.DiscoveryProgress)r.ReadInt32();
                bu.recruitable = r.ReadBoolean();
                bu.active = r.ReadBoolean();
                bu.processprogress = r.ReadInt32();

                // The collider is dropped to y 0 because the overlap and neighbour boxes are
                // centred at y 0 with a half-height of 1. A collider left at terrain height could
                // fall outside them.
                bu.buildingcollider.transform.position = new Vector3(bu.buildingcollider.transform.position.x,
                    0, bu.buildingcollider.transform.position.z);
                bu.SetBuilt();
                bu.autoInstantiation = true;
                // The yaw is folded into a half-turn. Saved values 0, 90, 180 and 270 become 0,
                // 90, 0 and 90, so any non-zero result means a quarter turn with the footprint
                // axes swapped.
                if (angle >= 180)
                    angle -= 180;
                if (angle <= -180)
                    angle += 180;

                if (angle != 0)
                {
                    // For a quarter turn, height runs along x. Example: width 3, height 2 at (5,
                    // 7) flattens x 4..5 and y 6..8.
                    for (int xoffset = 0; xoffset < bu.height; xoffset++)
                        for (int yoffset = 0; yoffset < bu.width; yoffset++)
                            ground.SetHeight(x + xoffset - bu.height / 2, y + yoffset - bu.width / 2, 0);
                }
                else
                {
                    for (int xoffset = 0; xoffset < bu.width; xoffset++)
                        for (int yoffset = 0; yoffset < bu.height; yoffset++)
                            ground.SetHeight(x + xoffset - bu.width / 2, y + yoffset - bu.height / 2, 0);
                }
            }
            // The mesh refresh runs once per record, including records that produced no building.
            ground.UpdateMeshHeight();
            buildings[i] = bu;
        }

        int buildprocesscount = r.ReadInt32();
        for (int i = 0; i < buildprocesscount; i++)
        {
            int x = r.ReadInt32();
            int y = r.ReadInt32();
            // A saved position is matched to the first loaded building whose rounded x,z equal it.
            // Positions with no match are dropped.
            foreach (Building building in buildings)
                if(building != null && Mathf.RoundToInt(building.transform.position.x) == x && Mathf.RoundToInt(building.transform.position.z) == y)
                {
                    buildprocesses.Add(building);
                    building.SetBuilding();
                    break;
                }
        }
        int deconstructprocesscount = r.ReadInt32();
        for (int i = 0; i < deconstructprocesscount; i++)
        {
            int x = r.ReadInt32();
            int y = r.ReadInt32();
            foreach (Building building in buildings)
                if (building != null && Mathf.RoundToInt(building.transform.position.x) == x && Mathf.RoundToInt(building.transform.position.z) == y)
                {
                    deconstructprocesses.Add(building);
                    building.SetDeconstructing();
                    break;
                }
        }
    }

    /// <summary>
    /// Maps a type to its prefab. Most prefabs come from the cursor; the resource depot and premade
    /// house come from this component's fields. A type with no case returns null.
    /// </summary>
    private Building Instantiate(Building.Type t, int x, int y, int angle)
    {
        GameObject b = null;
        switch(t)
        {
            case Building.Type.snowpath: b = Instantiate(cursor.SnowPath); break;
            case Building.Type.path: b = Instantiate(cursor.Path); break;
            case Building.Type.tent: b = Instantiate(cursor.Tent); break;
            case Building.Type.woodhouse: b = Instantiate(cursor.WoodenHouse); break;
            case Building.Type.stonehouse: b = Instantiate(cursor.StoneHouse); break;
            case Building.Type.depot: b = Instantiate(cursor.Depot); break;
            case Building.Type.resourcedepot: b = Instantiate(ResourceDepot); break;
            case Building.Type.premadehouse: b = Instantiate(PremadeHouse); break;

            case Building.Type.lumberjack: b = Instantiate(cursor.LumberJack); break;
            case Building.Type.snowcollector: b = Instantiate(cursor.Snowcollector); break;
            case Building.Type.trapper: b = Instantiate(cursor.Trapper); break;
            case Building.Type.greenhouse: b = Instantiate(cursor.Greenhouse); break;

            case Building.Type.woodcutter: b = Instantiate(cursor.WoodCutter); break;
            case Building.Type.sawmill: b = Instantiate(cursor.Sawmill); break;

            case Building.Type.boiler: b = Instantiate(cursor.Boiler); break;
            case Building.Type.cookinghouse: b = Instantiate(cursor.Cookinghouse); break;

            case Building.Type.doctor: b = Instantiate(cursor.Doctor); break;
            case Building.Type.medicalcenter: b = Instantiate(cursor.MedicalCenter); break;

            case Building.Type.boatsmaker: b = Instantiate(cursor.BoatsMaker); break;
        }
        if(b != null)
        {
            RaycastHit hit;
            // The ray starts at y 20 and reaches 200 units down on groundmask. If it misses, the
            // building sits at y 0.
            if (Physics.Raycast(new Vector3(x, 20, y), Vector3.down, out hit, 200, groundmask))
                b.transform.position = new Vector3(x, hit.point.y, y);
            else
                b.transform.position = new Vector3(x, 0, y);

            b.transform.rotation = Quaternion.Euler(0, angle, 0);
        }
        return b == null ? null : b.GetComponent<Building>();
    }

    /// <summary>
    /// Starts a new world: it clears buildings and queues, makes a fully transparent discovery map,
    /// then places one building per generated box.
    /// </summary>
    public void Setup()
    {
        foreach (Building building in FindObjectsOfType<Building>())
            Destroy(building.gameObject);
        deconstructprocesses.Clear();
        buildprocesses.Clear();

        discoverymap = new Texture2D(ground.width, ground.height);
        DiscoveryMap.SetTexture("Texture2D_1BAB8DE4", discoverymap);
        Color32[] pixels = discoverymap.GetPixels32();
        // Every pixel gets alpha 0, which Save reads back as code 0, undiscovered.
        for (int i = 0; i < discoverymap.width * discoverymap.height; i++)
        {
            pixels[i] = new Color32(255, 255, 255, 0);
        }
        discoverymap.SetPixels32(pixels);
        discoverymap.Apply();

        OverworldGenerator generator = new OverworldGenerator(ground.width, ground.height);
        generator.generate(12, 3, 3, 3);

        for (int i = 0; i < generator.boxes.Count; i++)
        {
            Box b = generator.boxes[i];
            // Box coordinates are shifted so the grid's middle lands on world 0. Example: box x
            // 10, width 4 on a 64-wide ground gives 10 − 2 − 32 = −24.
            Vector3 pos = new Vector3(b.x - b.width / 2 - ground.width / 2, 0, b.y - b.height / 2 - ground.height / 2);
            GameObject building;
            // The first box always becomes the resource depot and starts strongly discovered.
            // Every later box becomes a premade house that starts undiscovered.
            if (i == 0)
            {
                building = Instantiate(ResourceDepot);
                building.GetComponent<Building>().discovery = Building.DiscoveryProgress.discoveredstrongly;
            }
            else
            {
                building = Instantiate(PremadeHouse);
                building.GetComponent<Building>().discovery = Building.DiscoveryProgress.undiscovered;
            }

            RaycastHit hit;
            // The ray starts 10 above the box and reaches 20 down, so a surface more than 10 units
            // from y 0 is missed and the y stays 0.
            if (Physics.Raycast(pos + Vector3.up * 10, Vector3.down, out hit, 20, groundmask))
                pos = hit.point;

            building.transform.position = pos;
            // Random.Range with ints excludes 4, so the yaw is 0, 90, 180 or 270.
            building.transform.rotation = Quaternion.Euler(0, Random.Range(0, 4) * 90, 0);
            if (i == 0) {
                // Only the depot marks the discovery map. Houses keep transparent pixels until
                // DiscoverNeighbours reaches them.
                setDiscoverymap(building.GetComponent<Building>(), 2);
            }
            RemoveBuildingsUnderneath(building.GetComponent<Building>());
            Transform col = building.GetComponent<Building>().buildingcollider.transform;
            col.position = new Vector3(col.position.x,
                0, col.position.z);
            if (i == 0) {
                // The depot flattens a 5×5 patch at offsets −2..2, houses a 3×3 patch at −1..1.
                // The (int) casts truncate toward zero, so x −3.6 centres on −3.
                for (int xoffset = 0; xoffset < 5; xoffset++)
                    for (int yoffset = 0; yoffset < 5; yoffset++)
                        ground.SetHeight((int)pos.x + xoffset - 2, (int)pos.z + yoffset - 2, 0);
            }
            else
            {
                for (int xoffset = 0; xoffset < 3; xoffset++)
                    for (int yoffset = 0; yoffset < 3; yoffset++)
                        ground.SetHeight((int)pos.x + xoffset - 1, (int)pos.z + yoffset - 1, 0);
            }
        }
        // One mesh refresh covers all the height edits above.
        ground.UpdateMeshHeight();
    }

    /// <summary>
    /// Snaps the target to the nearest whole cell. If the building's footprint overlaps there,
    /// rings 1 to 11 are searched in the order left, right, down, up, then the four diagonals, and
    /// the first free offset is taken. Mixed offsets such as (2, 1) are never tried. If nothing is
    /// free, the snapped cell is kept. The overlap tests use the building's current rotation, not
    /// the rotated flag.
    /// </summary>
    public Vector3 positionBuilding(Vector3 target, Building building, bool rotated)
    {
        float x = Mathf.Round(target.x);
        float y = Mathf.Round(target.z);

        RaycastHit hit;
        if (Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
            building.transform.rotation, 0, 0, building.type))
        {
            for (int i = 1; i <= 11; i++)
            {
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, -i, 0, building.type))
                {
                    x -= i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, i, 0, building.type))
                {
                    x += i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, 0, -i, building.type))
                {
                    y -= i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, 0, i, building.type))
                {
                    y += i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, -i, -i, building.type))
                {
                    x -= i;
                    y -= i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, i, -i, building.type))
                {
                    x += i;
                    y -= i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, -i, i, building.type))
                {
                    x -= i;
                    y += i;
                    break;
                }
                if (!Overlap(target, building.buildingcollider.GetComponent<BoxCollider>().size,
                building.transform.rotation, i, i, building.type))
                {
                    x += i;
                    y += i;
                    break;
                }
            }

        }
        // Even sizes are shifted half a cell so the footprint covers whole cells. Example: width
        // 2, unrotated, snapped x 5 becomes 4.5, covering 4..5. With rotated set, width shifts z
        // and height shifts x.
        if (!rotated && building.width % 2 == 0) x -= 0.5f;
        if ( !rotated && building.height % 2 == 0) y -= 0.5f;
        if (rotated && building.width % 2 == 0) y -= 0.5f;
        if (rotated && building.height % 2 == 0) x -= 0.5f;
        if (Physics.Raycast(new Vector3(x, 20, y), Vector3.down, out hit, 200, groundmask))
            return new Vector3(x, hit.point.y, y);
        return new Vector3(x, 0, y);
    }

    /// <summary>
    /// Does the same snapping and surface lookup as positionBuilding, without the overlap search or
    /// the half-cell shift.
    /// </summary>
    public Vector3 PositionBuildingOnGround(Vector3 target)
    {
        float x = Mathf.Round(target.x);
        float y = Mathf.Round(target.z);

        RaycastHit hit;
        if (Physics.Raycast(new Vector3(x, 20, y), Vector3.down, out hit, 200, groundmask))
            return new Vector3(x, hit.point.y, y);
        return new Vector3(x, 0, y);
    }

    private bool Overlap(Vector3 position, Vector3 extents, Quaternion rotation, int dx, int dy, Building.Type type)
    {
        // The box is centred on the rounded position plus the offset, at y 0. Its half-extents are
        // the collider size halved, minus 0.1, so buildings that only touch at an edge are not
        // counted.
        position = new Vector3(Mathf.Round(position.x) + dx, 0, Mathf.Round(position.z) + dy);
        Vector3 e = new Vector3(extents.x / 2 - 0.1f, 1, extents.z / 2 - 0.1f);
        Collider[] coll = Physics.OverlapBox(position,e, rotation, buildingsmask);
        foreach (Collider c in coll)
        {
            // Any hit blocks except a snowpath, and a snowpath blocks only another snowpath. Hits
            // without a parent Building always block. A house may therefore be placed over paths,
            // which RemoveBuildingsUnderneath then clears.
            if (c.transform.parent != null)
            {
                Building b = c.transform.parent.GetComponent<Building>();
                if (b != null) {
                    if (b.type != Building.Type.snowpath)
                        return true;
                    if (type == Building.Type.snowpath)
                        return true;
                }
                else {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests a building at its own pose, shifted by whole cells.
    /// </summary>
    public bool Overlap(Building b, int dx, int dy)
    {
        return Overlap(b.transform.position, b.buildingcollider.GetComponent<BoxCollider>().size, 
            b.transform.rotation, dx, dy, b.type);
    }

    /// <summary>
    /// Buildings waiting to finish deconstruction. ProcessBuilding advances them, and Save and Load
    /// store them by position.
    /// </summary>
    [HideInInspector]
    public List<Building> deconstructprocesses = new List<Building>();
    /// <summary>
    /// Buildings under construction, advanced the same way as the deconstruct queue.
    /// </summary>
    [HideInInspector]
    public List<Building> buildprocesses = new List<Building>();

    /// <summary>
    /// Places a copy of prefab at the blueprint's pose if it doesn't overlap, queues it for
    /// construction and flattens its footprint. Returns null when blocked.
    /// </summary>
    public Building Build(GameObject prefab, GameObject blueprint,  bool rotated)
    {
        Building addedbuilding= null;
        // The prefab's width and height size the flattened area, while the overlap test uses the
        // blueprint's collider. Neighbour discovery is not checked here; CanBuild combines both
        // tests.
        Building building = prefab.GetComponent<Building>();
        int x = Mathf.RoundToInt(blueprint.transform.position.x), 
            y = Mathf.RoundToInt(blueprint.transform.position.z);
        if (!Overlap(blueprint.GetComponent<Building>(),0,0))
        {
            addedbuilding = Instantiate(prefab).GetComponent<Building>();
            addedbuilding.transform.position = blueprint.transform.position;
            addedbuilding.transform.rotation = blueprint.transform.rotation;
            // The collider is set to y 0 so the y-0 overlap and neighbour boxes find it.
            addedbuilding.buildingcollider.transform.position = new Vector3(addedbuilding.buildingcollider.transform.position.x,
                0, addedbuilding.buildingcollider.transform.position.z);

            // A snowpath is weakly discovered and counted in stats.snow. Any other building is
            // strongly discovered. The level is set before DiscoverNeighbours, which spreads that
            // same level.
            if(addedbuilding.type == Building.Type.snowpath)
            {
                addedbuilding.discovery = Building.DiscoveryProgress.discoveredweakly;
                setDiscoverymap(addedbuilding, 1);
                stats.snow++;
            }else { 
                addedbuilding.discovery = Building.DiscoveryProgress.discoveredstrongly;
                setDiscoverymap(addedbuilding, 2);
            }
            addedbuilding.SetBuilding();
            RemoveBuildingsUnderneath(addedbuilding);
            DiscoverNeighbours(addedbuilding);
            buildprocesses.Add(addedbuilding);

            // x and y are the blueprint's rounded centre. Example: width 3, height 2, unrotated at
            // (0, 0) flattens x −1..1 and y −1..0. With rotated set, the two axes swap.
            if (rotated)
            {
                for (int xoffset = 0; xoffset < building.height; xoffset++)
                    for (int yoffset = 0; yoffset < building.width; yoffset++)
                        ground.SetHeight(x + xoffset - building.height / 2, y + yoffset - building.width / 2, 0);
            }
            else
            {
                for (int xoffset = 0; xoffset < building.width; xoffset++)
                    for (int yoffset = 0; yoffset < building.height; yoffset++)
                        ground.SetHeight(x + xoffset - building.width / 2, y + yoffset - building.height / 2, 0);
            }
            ground.UpdateMeshHeight();
        }
            
        return addedbuilding;
    }

    /// <summary>
    /// Each call advances every queued building by one step. A building with turnsToBuild 3
    /// finishes on the third call after it was queued.
    /// </summary>
    public void ProcessBuilding()
    {
        
        for (int i = 0; i < buildprocesses.Count; i++)
        {
            Building b = buildprocesses[i];
            b.processprogress ++;
            if (b.processprogress >= b.turnsToBuild)
            {
                b.SetBuilt();
                b.processprogress = 0;
                // Decrementing i after RemoveAt keeps the next entry from being skipped.
                buildprocesses.RemoveAt(i);
                i--;
                questlog.BuildingBuilt(b);
                b.active = true;
                stats.Activate(b);
                if (b.type == Building.Type.stonehouse)
                {
                    // Each tent needs 3 logs, each wooden house 2 and each stone house 1, all
                    // times coldness + 1; boilers and cookinghouses add 3 and 4. Example: 1 tent,
                    // 2 stone houses, coldness 1 needs (3 + 2) × 2 = 10 logs.
                    int logsneeded = (stats.tents * 3 + stats.woodenhouses * 2 + stats.stonehouses) * (stats.coldness + 1);
                    logsneeded += stats.boilers * 3 + stats.cookinghouses * 4;
                    int warmPlaces = stats.stonehouses * 3;
                    // Warm places are stone houses × 3, scaled down by stock over need when logs
                    // fall short. In the example, 6 places with 5 of 10 logs leaves 6 × 5 / 10 =
                    // 3.
                    if (stats.logs < logsneeded && logsneeded > 0)
                        warmPlaces = (warmPlaces * stats.logs) / logsneeded;
                    int peoplecount = stats.children + stats.women + stats.men + stats.seniors;
                    // The achievement is set only while Steam is initialized, and stats are stored
                    // only when SetAchievement reports success.
                    if (warmPlaces >= peoplecount && SteamManager.initialized)
                    {
                        if (SteamUserStats.SetAchievement("ach_economical"))
                            SteamUserStats.StoreStats();
                    }
                }
            }
        }

        for (int i = 0; i < deconstructprocesses.Count; i++)
        {
            Building b = deconstructprocesses[i];
            b.processprogress++;
            if (b.processprogress >= b.turnsToDeconstruct)
            {
                // Clearing the pixels and filling the footprint with snowpaths happen before the
                // object is removed, because both read its transform. DestroyImmediate takes it
                // out at once, so a later FindObjectsOfType in the same frame, such as snowfall's,
                // no longer returns it.
                if (b.gameObject != null)
                {
                    setDiscoverymap(b, 0);
                    FillAreaWithSnowpaths(b);
                    stats.Deconstruct(b);
                    b.SetDeconstructing();
                    DestroyImmediate(b.gameObject);
                    deconstructprocesses.RemoveAt(i);
                    i--;
                    questlog.BuildingDeconstructed(b);
                }
                else
                {
                    deconstructprocesses.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// True only when the spot is free and an adjacent building is strongly discovered, or, for a
    /// snowpath, at least weakly discovered.
    /// </summary>
    public bool CanBuild(GameObject building)
    {
        Building b = building.GetComponent<Building>();
        return !Overlap(b,0,0) && IsNeighbourDiscovered(b);
    }

    public void snowfall()
    {
        // Raises each snowpath's own rounded cell to 0xff, clears its pixel and removes it at
        // once, then refreshes the mesh once.
        foreach (Building b in FindObjectsOfType<Building>())
        {
            if (b.type == Building.Type.snowpath)
            {
                ground.SetHeight(Mathf.RoundToInt(b.transform.position.x), Mathf.RoundToInt(b.transform.position.z), 0xff);
                setDiscoverymap(b, 0);
                DestroyImmediate(b.gameObject);
            }
        }
        ground.UpdateMeshHeight();
    }





    /// <summary>
    /// Uses two boxes. One reaches 0.2 past the x sides and is shrunk 0.1 on z; the other does the
    /// reverse. So only edge neighbours count, not corners. Example: for a 1×1 path, the x box has
    /// half-extents (0.7, 1, 0.4), which reaches x ± 1 but not (1, 1).
    /// </summary>
    public bool IsNeighbourDiscovered(Building b)
    {
        Vector3 hsize = b.buildingcollider.GetComponent<BoxCollider>().size / 2;
        Vector3 reachX = new Vector3(hsize.x + 0.2f, 1, hsize.z - 0.1f);
        Vector3 reachZ = new Vector3(hsize.x - 0.1f, 1, hsize.z + 0.2f);
        Vector3 p = new Vector3(b.transform.position.x, 0, b.transform.position.z);
        Collider[] neighbours1 = Physics.OverlapBox(p,reachX, b.buildingcollider.transform.rotation, buildingsmask);
        Collider[] neighbours2 = Physics.OverlapBox(p,reachZ, b.buildingcollider.transform.rotation, buildingsmask);
        foreach (Collider c in neighbours1)
        {
            if (c.transform.parent != null)
            {
                Building neighbour = c.transform.parent.GetComponent<Building>();
                if (neighbour != null)
                {
                    // A strongly discovered neighbour always qualifies. A weakly discovered one
                    // qualifies only for a snowpath.
                    if (neighbour.discovery == Building.DiscoveryProgress.discoveredstrongly)
                        return true;
                    if(b.type == Building.Type.snowpath && neighbour.discovery == Building.DiscoveryProgress.discoveredweakly)
                        return true;
                }
            }
        }
        foreach (Collider c in neighbours2)
        {
            if (c.transform.parent != null)
            {
                Building neighbour = c.transform.parent.GetComponent<Building>();
                if (neighbour != null)
                {
                    if (neighbour.discovery == Building.DiscoveryProgress.discoveredstrongly)
                        return true;
                    if (b.type == Building.Type.snowpath && neighbour.discovery == Building.DiscoveryProgress.discoveredweakly)
                        return true;
                }
            }
        }
        return false;
    }

    private void RemoveBuildingsUnderneath(Building b)
    {
        Vector3 e = b.buildingcollider.GetComponent<BoxCollider>().size;
        // The footprint box is shrunk by 0.1 per side, so buildings that only touch it survive.
        e = new Vector3(e.x / 2 - 0.1f, 1, e.z / 2 - 0.1f);
        Vector3 p = new Vector3(b.transform.position.x, 0, b.transform.position.z);
        // Other buildings inside the footprint are destroyed. The building itself is excluded
        // because its own collider lies in the box.
        Collider[] coll = Physics.OverlapBox(p, e, b.transform.rotation, buildingsmask);
        foreach (Collider c in coll)
        {
            if (c.transform.parent != null)
            {
                Building neighbour = c.transform.parent.GetComponent<Building>();
                if (neighbour != null && neighbour != b)
                    Destroy(neighbour.gameObject);
            }
        }
        // This second query runs on every layer and removes only objects tagged Decorative.
        coll = Physics.OverlapBox(p, e, b.transform.rotation);
        foreach (Collider c in coll)
        {
            if (c.tag.Equals("Decorative"))
                Destroy(c.gameObject);

        }
    }

    /// <summary>
    /// Uses the same edge-neighbour boxes as IsNeighbourDiscovered. A weak source lifts
    /// undiscovered neighbours to weak; a strong source lifts any neighbour that is not yet strong.
    /// It changes direct neighbours only and always returns false.
    /// </summary>
    public bool DiscoverNeighbours(Building b)
    {
        Vector3 hsize = b.buildingcollider.GetComponent<BoxCollider>().size / 2;
        Vector3 reachX = new Vector3(hsize.x + 0.2f, 1, hsize.z - 0.1f);
        Vector3 reachZ = new Vector3(hsize.x - 0.1f, 1, hsize.z + 0.2f);
        Vector3 p = new Vector3(b.transform.position.x, 0, b.transform.position.z);
        Collider[] neighbours1 = Physics.OverlapBox(p, reachX, b.buildingcollider.transform.rotation, buildingsmask);
        Collider[] neighbours2 = Physics.OverlapBox(p, reachZ, b.buildingcollider.transform.rotation, buildingsmask);
        foreach (Collider c in neighbours1)
        {
            if (c.transform.parent != null)
            {
                Building neighbour = c.transform.parent.GetComponent<Building> ();
                if(neighbour != null)
                {
                    // A neighbour found by both boxes is lifted only once, because the second pass
                    // already sees its new level.
                    if (b.discovery == Building.DiscoveryProgress.discoveredweakly && neighbour.discovery == Building.DiscoveryProgress.undiscovered)
                    {
                        neighbour.discovery = Building.DiscoveryProgress.discoveredweakly;
                        setDiscoverymap(neighbour, 1);
                        if (neighbour.type == Building.Type.premadehouse)
                        {
                            questlog.BuildingDiscovered(false);
                            // Clearing recruitable means TakeResourcesFromDiscovery runs at most
                            // once per house, even when it is later raised from weak to strong.
                            if (neighbour.recruitable)
                            {
                                neighbour.recruitable = false;
                                stats.TakeResourcesFromDiscovery();
                            }
                        }
                    }
                    if (b.discovery == Building.DiscoveryProgress.discoveredstrongly && neighbour.discovery != Building.DiscoveryProgress.discoveredstrongly)
                    {
                        neighbour.discovery = Building.DiscoveryProgress.discoveredstrongly;
                        setDiscoverymap(neighbour, 2);
                        if (neighbour.type == Building.Type.premadehouse)
                        {
                            questlog.BuildingDiscovered(true);
                            if (neighbour.recruitable)
                            {
                                neighbour.recruitable = false;
                                stats.TakeResourcesFromDiscovery();
                            }
                        }
                    }
                }
            }
        }
        foreach (Collider c in neighbours2)
        {
            if (c.transform.parent != null)
            {
                Building neighbour = c.transform.parent.GetComponent<Building>();
                if (neighbour != null)
                {
                    if(b.discovery == Building.DiscoveryProgress.discoveredweakly && neighbour.discovery == Building.DiscoveryProgress.undiscovered)
                    {
                        neighbour.discovery = Building.DiscoveryProgress.discoveredweakly;
                        setDiscoverymap(neighbour, 1);
                        if (neighbour.type == Building.Type.premadehouse)
                        {
                            questlog.BuildingDiscovered(false);
                            if (neighbour.recruitable)
                            {
                                neighbour.recruitable = false;
                                stats.TakeResourcesFromDiscovery();
                            }
                        }
                    }
                    if (b.discovery == Building.DiscoveryProgress.discoveredstrongly && neighbour.discovery != Building.DiscoveryProgress.discoveredstrongly)
                    {
                        neighbour.discovery = Building.DiscoveryProgress.discoveredstrongly;
                        setDiscoverymap(neighbour, 2);
                        if (neighbour.type == Building.Type.premadehouse)
                        {
                            questlog.BuildingDiscovered(true);
                            if (neighbour.recruitable)
                            {
                                neighbour.recruitable = false;
                                stats.TakeResourcesFromDiscovery();
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    public void setDiscoverymap(Building built, int value)
    {
        // World cells are shifted by half the ground size to get pixel indices. Example: x −32 on
        // 64-wide ground is pixel 0.
        int x = Mathf.RoundToInt(built.transform.position.x) + ground.width / 2;
        int y = Mathf.RoundToInt(built.transform.position.z) + ground.height / 2;
        // For width 3, offsets run −1..1. Cells outside the texture are skipped, and values other
        // than 0 to 2 write nothing.
        for (int xo = -built.width / 2; xo < built.width / 2 + 1; xo++)
            for (int yo = -built.height / 2; yo < built.height / 2 + 1; yo++)
            {
                if (x+xo >= 0 && x+xo < discoverymap.width &&
                    y+yo >= 0 && y+yo < discoverymap.height) { 
                    if (value == 0)
                        discoverymap.SetPixel(x + xo, y + yo, new Color(1, 1, 1, 0));
                    if (value == 1)
                        discoverymap.SetPixel(x + xo, y + yo, new Color(0.5f, 0.5f, 0.5f, 1));
                    if (value == 2)
                        discoverymap.SetPixel(x + xo, y + yo, new Color(0.8f, 1, 1, 1));
                }
            }
        // Apply uploads the changed pixels to the material's texture.
        discoverymap.Apply();
    }

    public void FillAreaWithSnowpaths(Building b)
    {
        // Tests whether the yaw is within 1 degree of 0 or 180. If so, the footprint is walked
        // along x by width and along z by height; a quarter turn trades the axes.
        if (Mathf.Abs(b.transform.rotation.eulerAngles.y % 180) < 1)
        {
            // Each footprint cell gets a fresh, unrotated snowpath snapped to a whole cell on the
            // ground. Example: width 3 gives x offsets −1, 0 and 1 around the centre. These paths
            // join no queue, and their discovery is not set here.
            for (int xoffset = 0; xoffset < b.width; xoffset++)
                for (int yoffset = 0; yoffset < b.height; yoffset++)
                {
                    Building newPath = Instantiate(cursor.SnowPath,
                        PositionBuildingOnGround(new Vector3(b.transform.position.x+xoffset-b.width/2,
                        0, b.transform.position.z + yoffset-b.height/2)),
                        Quaternion.identity).GetComponent<Building>();
                    // The path collider is set to y 0 so the y-0 overlap and neighbour boxes find
                    // it.
                    newPath.buildingcollider.transform.position = new Vector3(newPath.buildingcollider.transform.position.x,
                        0, newPath.buildingcollider.transform.position.z);
                }
        }
        else
        {
            // For a quarter turn, height steps along x and width along z, so the filled area
            // matches the rotated footprint.
            for (int yoffset = 0; yoffset < b.height; yoffset++)
                for (int xoffset = 0; xoffset < b.width; xoffset++)
                {
                    Building newPath = Instantiate(cursor.SnowPath,
                        PositionBuildingOnGround(new Vector3(b.transform.position.x + yoffset - b.height / 2,
                        0, b.transform.position.z + xoffset - b.width / 2)),
                        Quaternion.identity).GetComponent<Building>();
                    newPath.buildingcollider.transform.position = new Vector3(newPath.buildingcollider.transform.position.x,
                        0, newPath.buildingcollider.transform.position.z);
                }
        }
    }
}
