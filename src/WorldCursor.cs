/*
 * Turns mouse and keyboard input into world actions each frame: hovering and clicking 3D UI
 * buttons, selecting buildings, and placing or removing buildings. Update raycasts in a fixed
 * order, UI first, then buildings, then ground, and the first hit decides how the click is
 * handled. The UI pass hands button clicks to applyButton, which opens build menus, picks a prefab
 * through SetBlueprint or switches on the deconstruct or explore mode. The ground pass then moves,
 * checks and builds the held blueprint. The pieces share the selected building, the held blueprint
 * and prefab, the rotation step and the two mode flags, and DropBlueprint and Select reset them.
 */
using UnityEngine;

/// <summary>
/// Runs after scripts with the default order of 0 in each update cycle.
/// </summary>
[DefaultExecutionOrder(5)]
public class WorldCursor : MonoBehaviour
{
    /// <summary>
    /// Building whose outline and BuildingWindow are shown; null when nothing is selected.
    /// </summary>
    Building selectedBuilding;

    public Ground ground;
    public BuildingWorld buildingworld;
    public Statistics stats;
    public TimeManager time;

    [Header("Sound references")]
    public GameObject ClickSound;
    public GameObject SelectSound;
    public GameObject BuildSound;
    public GameObject DeconstructSound;

    [Header("Dust references")]
    public GameObject DustSmallPrefab;
    public GameObject DustMediumPrefab;
    public GameObject DustLargePrefab;

    [Header("Layer masks")]
    public LayerMask groundmask;
    public LayerMask UIMask;
    public LayerMask buildingmask;

    [Header("3D and 2D cursor")]
    public GameObject Cursor3D;
    public GameObject Cursor2D;

    public GameObject discoverygrid;

    [Header("The UI elements")]
    public GameObject HousingBuildMenu;
    public GameObject GatheringBuildMenu;
    public GameObject WorkingBuildMenu;
    public GameObject ServiceBuildMenu;
    public GameObject BuildingWindow;
    public GameObject LargePopupWindow;
    public GameObject SmallPopupWindow;
    public GameObject DynamicWindow;
    public GameObject resourceWindow;
    /// <summary>
    /// blueprintInstance is the live, collider-less copy that follows the cursor; currentBlueprint
    /// is the prefab it came from and is what actually gets built.
    /// </summary>
    public GameObject blueprintInstance;
    public GameObject currentBlueprint;

    [Header("Building prefabs")]
    public GameObject SnowPath;
    public GameObject Path;
    public GameObject Tent;
    public GameObject WoodenHouse;
    public GameObject StoneHouse;
    public GameObject Depot;
    public GameObject Gatherer;
    public GameObject Trapper;
    public GameObject Snowcollector;
    public GameObject LumberJack;
    public GameObject Greenhouse;
    public GameObject Sawmill;
    public GameObject Cookinghouse;
    public GameObject Boiler;
    public GameObject WoodCutter;
    public GameObject Doctor;
    public GameObject MedicalCenter;
    public GameObject BoatsMaker;

    [Header("Materials")]
    public Material blueprint;
    public Material invalid;
    public Material selectionMaterial;

    /// <summary>
    /// Quarter-turn step of the blueprint, kept in 0..3 by Update; the value times 90 gives the Y
    /// rotation in degrees.
    /// </summary>
    int rotation = 0;
    /// <summary>
    /// The two click modes. SetQuickDiscover and SetQuickDeconstruct switch on one and clear the
    /// other, and both are cleared by SetBlueprint and DropBlueprint.
    /// </summary>
    bool quickdeconstruct = false;
    bool quickdiscover = false;

	[HideInInspector]
	public bool criticalFeaturesLocked = false;

    void Update()
    {
        // Backspace skips one hour unless critical features are locked.
        if(Input.GetKeyDown(KeyCode.Backspace) && !criticalFeaturesLocked)
        {
            time.SkipHour();
        }

        // rotate building with mouse wheel
        rotation += (int)Input.mouseScrollDelta.y;
        while(rotation >= 4) rotation -= 4;
        while(rotation < 0) rotation += 4;
        
        // drop blueprint on right mouse click
        if(Input.GetMouseButtonDown(1))
            DropBlueprint();

        // first, raycast for UI elements
        if(raycastUI())
        {
            // if there is UI under the cursor, we are done.
        }
        else
        {
            // Reached only when raycastUI found nothing, so the UI cursor is hidden before any
            // world raycast.
            Cursor2D.SetActive(false); // nope, no UI below the cursor

            // if we clicked the mouse but not on a button or an UI element:
            if(selectedBuilding != null && Input.GetMouseButtonDown(0)) // deselect remembered building
            {
                selectedBuilding.selectionOutline.SetActive(false);
                selectedBuilding = null;
                BuildingWindow.SetActive(false);
            }
            
            // try ray cast for a building
            if(raycastBuildingSelection())
            {
                      
            }
            else
            {
                // if we didn't hit a building, ray cast for the ground
               raycastGround();
            }

            // Re-applies the deconstruct prompt on every frame the cursor is off the UI, so any
            // button hover text set in the meantime is replaced.
            if(quickdeconstruct)
            {
                DynamicWindow.SetActive(true);
                DynamicWindow.GetComponent<DynamicWindow>().Set("Deconstruct", "deconstruct buildings by clicking them");
                DynamicWindow.GetComponent<DynamicWindow>().followCursor = true;
            }
        }
    }

    /// <summary>
    /// Casts only 10 units against UIMask, so only UI placed close to the camera counts. Returns
    /// true on a hit, and the caller then skips the world raycasts.
    /// </summary>
    bool raycastUI()
    {
        RaycastHit hit;

        if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10.0f, UIMask))
        {
            // Move the cursor to the point where the ray hit world space
            transform.position = hit.point;

            Cursor2D.SetActive(true);
            Cursor3D.SetActive(false);
            // Copying the camera rotation keeps the flat cursor facing the viewer.
            Cursor2D.transform.rotation = Camera.main.transform.rotation;

            // MaterialIconDisplay
            MaterialIconDisplay mid = hit.collider.GetComponent<MaterialIconDisplay>();
            // Hovering a material icon switches the icon on and hides the 2D cursor.
            if(mid != null)
            {
                mid.active = true; // turn the mid gameobject on
                Cursor2D.SetActive(false); // don't display the cursor
            }

            // buttons
            UIButton b = hit.collider.GetComponent<UIButton>();
            // Hovering a button highlights it and shows its tooltip. A left click in the same
            // frame also plays the click sound and runs its action.
            if(b != null)
            {
                b.enhance();
                SetDynamicWindowForButton(b.action);

                if(Input.GetMouseButtonDown(0)) // is that a click?
                {
                    Instantiate(ClickSound);
                    applyButton(b);
                }
            }


            return true;
        }
        else
        {
            // With no UI hit, the tooltip is hidden only if no blueprint or mode is using the
            // window.
            if(blueprintInstance == null && !quickdeconstruct && !quickdiscover)
                DynamicWindow.SetActive(false);

            return false;
        }
    }

    /// <summary>
    /// Returns true whenever the ray hits a building collider, with or without a click, so
    /// raycastGround is skipped. Returns false while a blueprint is held.
    /// </summary>
    bool raycastBuildingSelection()
    {
        RaycastHit hit;

        if(blueprintInstance == null 
            && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000.0f, buildingmask))
        {
            // Move the cursor to the point where the ray hit world space
            transform.position = hit.point;

            // The hit collider is a child of the object carrying the Building component, so a
            // collider without a parent is ignored.
            if(Input.GetMouseButtonDown(0)
                && hit.collider.transform.parent != null)
            {
                Building building = hit.collider.transform.parent.GetComponent<Building>();
                if(building != null)
                {
                    Instantiate(SelectSound);
                    Select(building);
                    // The quick modes act on the building just selected, so one click both selects
                    // and explores or deconstructs it.
                    if(quickdiscover)
                    {
                        // recruit people
                        RecruitSelected();
                    }
                    if(quickdeconstruct)
                    {
                        // deconstruct buildings
                        DeconstructSelected();
                    }
                }
            }

            Cursor3D.SetActive(true);
            return true;
        }
        else
        {
            Cursor3D.SetActive(false);
            return false;
        }
    }

    /// <summary>
    /// Handles the held blueprint over the ground. Each frame it refreshes the cost tooltip, snaps
    /// and rotates the blueprint and tints it valid or invalid. On a valid click it builds, plays
    /// dust and keeps the blueprint for the next placement.
    /// </summary>
    void raycastGround()
    {
        RaycastHit hit;

        if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000.0f, groundmask))
        {
            transform.position = hit.point;

            Cursor3D.SetActive(true);


            // Without a held blueprint, a ground hit only moves the cursor.
            if(blueprintInstance != null) // we are currently building/dropping something
            {
                Building building = blueprintInstance.GetComponent<Building>();

                DynamicWindow.SetActive(true);

                // When stats.difficulty equals 3, the realistic* costs are shown instead of the
                // regular ones. DeconstructSelected makes the same choice.
                if(stats.difficulty != 3)
                {
                    // DynamicWindowTitleForBuilding also activates and positions the window, so it
                    // must run before the costs are written.
                    DynamicWindow.GetComponent<DynamicWindow>().Set(
                        DynamicWindowTitleForBuilding(building.type),
                        building.requiredWorkforce,
                        building.textileCost,
                        building.woodCost,
                        building.stoneCost,
                        building.glassCost,
                        building.toolsCost);
                }
                else
                {
                    DynamicWindow.GetComponent<DynamicWindow>().Set(
                        DynamicWindowTitleForBuilding(building.type),
                        building.realisticWorkforce,
                        building.realisticTextile,
                        building.realisticWood,
                        building.realisticStone,
                        building.realisticGlass,
                        building.realisticTools);
                }

                
                // Adding Vector3.forward gives a screen z of 1, which puts the window one world
                // unit in front of the camera.
                DynamicWindow.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward);

                // The blueprint is rotated before positionBuilding is called, and the odd-step
                // flag (90° or 270°) is passed to it so the footprint can be treated as swapped.
                blueprintInstance.transform.rotation = Quaternion.Euler(0, rotation * 90.0f, 0);

                blueprintInstance.transform.position = buildingworld.positionBuilding(transform.position, blueprintInstance.GetComponent<Building>(), rotation%2 == 1) + Vector3.up;
                
                // Placement needs a free spot in the world, affordable costs in Statistics, and no
                // lock. If any of these fails, the blueprint is tinted invalid.
                if(buildingworld.CanBuild(blueprintInstance) 
                    && stats.CanBuild(blueprintInstance.GetComponent<Building>())
                    && !criticalFeaturesLocked)
                {
                    blueprintInstance.GetComponent<Building>().setMaterial(blueprint);

                    if(Input.GetMouseButtonDown(0) 
                        && currentBlueprint != null)
                    {                                           
                        Instantiate(BuildSound);
                        blueprintInstance.transform.position += Vector3.down; // for some reason, we need to move it down here. No idea, what we changed before.

                        Building newBuilding = buildingworld.Build( 
                            currentBlueprint, 
                            blueprintInstance, 
                            rotation == 1 || rotation == 3);

                        // Charges costs from the held blueprint's Building, which has the same
                        // values as the prefab's.
                        stats.Build(blueprintInstance.GetComponent<Building>());

                        // The blueprint goes back up one unit so it keeps hovering at the same
                        // height as other frames.
                        blueprintInstance.transform.position += Vector3.up; // undo that

                        // Only square footprints get a random new rotation after placement.
                        // Non-square blueprints keep the orientation the player chose.
                        if(currentBlueprint.GetComponent<Building>().width == currentBlueprint.GetComponent<Building>().height)
                            rotation = Random.Range(0,4);

                        // The larger footprint side picks the dust: 1 gives small, 3 gives medium,
                        // and any other size, such as 2 or 5, gives large.
                        int size = Mathf.Max(newBuilding.width, newBuilding.height);
                        if(size == 1)
                            Instantiate(DustSmallPrefab, newBuilding.transform.position, Quaternion.identity);
                        else if(size == 3)
                            Instantiate(DustMediumPrefab, newBuilding.transform.position, Quaternion.identity);
                        else 
                            Instantiate(DustLargePrefab, newBuilding.transform.position, Quaternion.identity);

                        // The tooltip is rewritten with a plain "Build " plus the type title after
                        // the build.
                        if(stats.difficulty != 3)
                        {
                            DynamicWindow.GetComponent<DynamicWindow>().Set(
                                "Build "+building.type,
                                building.requiredWorkforce,
                                building.textileCost,
                                building.woodCost,
                                building.stoneCost,
                                building.glassCost,
                                building.toolsCost);
                        }
                        else
                        {
                            DynamicWindow.GetComponent<DynamicWindow>().Set(
                                "Build "+building.type,
                                building.realisticWorkforce,
                                building.realisticTextile,
                                building.realisticWood,
                                building.realisticStone,
                                building.realisticGlass,
                                building.realisticTools);
                        }

                        // there is more than one success condition, but we want to skip the othere check
                        return;
                        
                    }
                }
                else
                {
                    // Invalid placement: the red material is applied, and a click only shakes the
                    // camera.
                    blueprintInstance.GetComponent<Building>().setMaterial(invalid);

                    if(Input.GetMouseButtonDown(0))
                        CameraMovement.ShakeScreen(0.5f);
                }
            }
        }
        else
        {
            Cursor3D.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the tooltip at the cursor and fills it with the description for a build button.
    /// Any other action hides it, unless a blueprint or a quick mode still needs it.
    /// </summary>
    void SetDynamicWindowForButton(UIButton.Action action)
    {
        DynamicWindow.SetActive(true);

        // position window
        Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward);
        DynamicWindow.transform.position = worldpoint;
        // After the world placement, the local x is capped at 0.5 and y is fixed at -0.3 in the
        // parent's space, keeping the window in a fixed band. DynamicWindowTitleForBuilding
        // repeats this.
        DynamicWindow.transform.localPosition = new Vector3(Mathf.Min(0.5f, DynamicWindow.transform.localPosition.x), -0.3f, DynamicWindow.transform.localPosition.z);

        switch(action)
        {
            case UIButton.Action.digsnowpath:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Dig a path", 
                    "Dig a path through the deep snow."
                    +"\nGives you one snow unit"
                    +"\nand weak discovery of it's surroundings."
                    +"\nVanishes overnight.");
                break;
            case UIButton.Action.buildpath:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Build a path", 
                    "Build a solid path"
                    +"\nthat keeps snow from settling.");
                break;
            case UIButton.Action.builddepot:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Resource depot", 
                    "Not enough storage capacity?"
                    +"\nThis lets you store a bunch of resources");
                break;
            case UIButton.Action.buildtent:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Build a camp", 
                    "A camp consists of three tents"
                    +"\nand provides temporary shelter."
                    +"\nDue to poor insulation,"
                    +"\na lot of wood is consumed for heating.");
                break;
            case UIButton.Action.buildwoodenhouse:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Wooden shelter", 
                    "A cosy little home"
                    +"\nCompared to tents, it needs less wood"
                    +"\nto achieve the same temperature.");
                break;
            case UIButton.Action.buildstonehouse:
                DynamicWindow.GetComponent<DynamicWindow>().Set(
                    "Stone house", 
                    "A fortress in the storm"
                    +"\nVery efficient when talking about insulation"
                    +"\nand wood consumption");
                break;
            case UIButton.Action.buildtrapper:
                 DynamicWindow.GetComponent<DynamicWindow>().Set("Trapper", "First step to self-sufficient food providance."
                     +"\nHunts deer, rabbits, sometimes birds"
                     +"\nand provides protein and fat"
                     +"\nfor your community");
                break;
            case UIButton.Action.buildsnowcollector:
                    DynamicWindow.GetComponent<DynamicWindow>().Set("Snow collector", "A large area dedicated for snow collection."
                        +"\nThe snow can then be molten"
                        +"\nand cooked in a boiler for consumption.");
                break;
            case UIButton.Action.buildlumberjack:
                    DynamicWindow.GetComponent<DynamicWindow>().Set("Lumberjack", "As much wood as a woodchuck could chuck"
                        +"\nGets sticks and branches out of the nearby forest.");
                break;
            case UIButton.Action.buildgreenhouse:
                    DynamicWindow.GetComponent<DynamicWindow>().Set("Greenhouse", "The most efficient food deliverer."
                        +"\nProvides you with sugar and protein.");
                break;
            case UIButton.Action.buildboiler:
                DynamicWindow.GetComponent<DynamicWindow>().Set("The boiler", "This is an essential part"
                    +"\nof our water supply."
                    +"\nIt burns wood to melt snow.");
                break;
            case UIButton.Action.buildcookinghouse:
                DynamicWindow.GetComponent<DynamicWindow>().Set("The kitchen", "Cooking meat and plants needs plenty of heat"
                    +"\nThis building consumes quite some wood.");
                break;
            case UIButton.Action.buildsawmill:
                DynamicWindow.GetComponent<DynamicWindow>().Set("Sawmill", "Cuts the branches brought by the lumberjack"
                    +"\ndown to handsome planks.");
                break;
            case UIButton.Action.buildwoodcutter:
                    DynamicWindow.GetComponent<DynamicWindow>().Set("Woodcutter", "Cuts large branches down to logs"
                        +"\nthat fit in an oven");
                break;
            case UIButton.Action.builddoctor:
                DynamicWindow.GetComponent<DynamicWindow>().Set("Doctor", "The doctor can help people with illnesses and"
                    +"\nsmall injuries. For bigger problems,"
                    +"\nyou need a bigger institution"
                    +"\nwith multiple rooms,"
                    +"\ntools, light and so on.");
                break;
            case UIButton.Action.buildmedicalcenter:
                DynamicWindow.GetComponent<DynamicWindow>().Set("Medical center", "Multiple doctors work at the medical center"
                    +"\nand supplied with tools and artificial light,"
                    +"\nthey can treat bad injuries and infections.");
                break;
            case UIButton.Action.buildBoatsmaker:
                DynamicWindow.GetComponent<DynamicWindow>().Set("Boat builder", "Builds a boat and sends it on expedition."
                    +"\nThe expedition team consists of five people."
                    +"\nWhen returning from an expedition,"
                    +"\nthe team can bring precious resources"
                    +"\nsuch as tools with them.");
                break;
            // Time, menu and window buttons have no description.
            default:
                if(blueprintInstance == null && !quickdiscover && !quickdeconstruct)
                    DynamicWindow.SetActive(false);
                break;

        }
    }

    /// <summary>
    /// Returns the tooltip title for a building type and, as a side effect, activates and positions
    /// the window the same way as SetDynamicWindowForButton. Any type not listed returns an empty
    /// title.
    /// </summary>
    string DynamicWindowTitleForBuilding(Building.Type type)
    {
        DynamicWindow.SetActive(true);

        // position window
        Vector3 worldpoint = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward);
        DynamicWindow.transform.position = worldpoint;
        DynamicWindow.transform.localPosition = new Vector3(Mathf.Min(0.5f, DynamicWindow.transform.localPosition.x), -0.3f, DynamicWindow.transform.localPosition.z);

        switch(type)
        {
            case Building.Type.snowpath:
                return "Dig a path";
            case Building.Type.path:
                return "Wooden path";
            case Building.Type.depot:
                return "Resource depot";
            case Building.Type.tent:
                return "Camp";
            case Building.Type.woodhouse:
                return "Wooden house";
            case Building.Type.stonehouse:
                return "Stone house";
            case Building.Type.trapper:
                return "Trapper";
            case Building.Type.snowcollector:
                return "Snow collector";
            case Building.Type.lumberjack:
                return "Lumberjack";
            case Building.Type.greenhouse:
                return "Greenhouse";
            case Building.Type.boiler:
                return "Water boiler";
            case Building.Type.cookinghouse:
                return "Kitchen";
            case Building.Type.sawmill:
                return "Sawmill";
            case Building.Type.woodcutter:
                return "Woodcutter";
            case Building.Type.doctor:
                return "Doctor";
            case Building.Type.medicalcenter:
                return "Medical center";
            case Building.Type.boatsmaker:
                return "Boat builder";
        }

        return "";
    }

    /// <summary>
    /// Runs the action of a clicked UIButton. Actions that change the simulation check
    /// criticalFeaturesLocked here, and build actions go through SetBlueprint.
    /// </summary>
    void applyButton(UIButton button)
    {
        switch(button.action)
        {
            // The three time buttons do nothing while critical features are locked.
            case UIButton.Action.advanceonehour:
                if(!criticalFeaturesLocked)
                    time.SkipHour();
                break;
            case UIButton.Action.advanceday:
                if(!criticalFeaturesLocked)
                    time.SkipHours();
                break;
            case UIButton.Action.advanceweek:
                if(!criticalFeaturesLocked)
                    time.SkipDay();
                break;
            // Category buttons toggle. Clicking the open menu closes it; otherwise all four close
            // first, so at most one build menu is open.
            case UIButton.Action.housingbuildcategory:
                if(HousingBuildMenu.activeInHierarchy)
                    HousingBuildMenu.SetActive(false);
                else
                {
                    CloseBuildMenus();
                    HousingBuildMenu.SetActive(true);
                }
                break;
            case UIButton.Action.gatheringbuildcategory:
                if(GatheringBuildMenu.activeInHierarchy)
                    GatheringBuildMenu.SetActive(false);
                else
                {
                    CloseBuildMenus();
                    GatheringBuildMenu.SetActive(true);
                }
                break;
            case UIButton.Action.workingbuildcategory:
                if(WorkingBuildMenu.activeInHierarchy)
                    WorkingBuildMenu.SetActive(false);
                else
                {
                    CloseBuildMenus();
                    WorkingBuildMenu.SetActive(true);
                }
                break;
            case UIButton.Action.servicebuildcategory:
                if(ServiceBuildMenu.activeInHierarchy)
                    ServiceBuildMenu.SetActive(false);
                else
                {
                    CloseBuildMenus();
                    ServiceBuildMenu.SetActive(true);
                }
                break;
            // Each build action swaps in the matching prefab as the held blueprint, replacing any
            // earlier one.
            case UIButton.Action.digsnowpath:
                SetBlueprint(SnowPath);
                break;
            case UIButton.Action.buildpath:
                SetBlueprint(Path);
                break;
            case UIButton.Action.buildtent:
                SetBlueprint(Tent);
                break;
            case UIButton.Action.buildwoodenhouse:
                SetBlueprint(WoodenHouse);
                break;
            case UIButton.Action.buildstonehouse:
                SetBlueprint(StoneHouse);
                break;
            case UIButton.Action.builddepot:
                SetBlueprint(Depot);
                break;                                                

            case UIButton.Action.buildtrapper:
                SetBlueprint(Trapper);
                break;
            case UIButton.Action.buildlumberjack:
                SetBlueprint(LumberJack);
                break;
            case UIButton.Action.buildgreenhouse:
                SetBlueprint(Greenhouse);
                break;
            case UIButton.Action.buildsnowcollector:
                SetBlueprint(Snowcollector);
                break;

            case UIButton.Action.buildsawmill:
                SetBlueprint(Sawmill);
                break;
            case UIButton.Action.buildboiler:
                SetBlueprint(Boiler);
                break;
            case UIButton.Action.buildwoodcutter:
                SetBlueprint(WoodCutter);
                break;                
            case UIButton.Action.buildcookinghouse:
                SetBlueprint(Cookinghouse);
                break;
                
            case UIButton.Action.builddoctor:
                SetBlueprint(Doctor);
                break;
            case UIButton.Action.buildmedicalcenter:
                SetBlueprint(MedicalCenter);
                break;
            case UIButton.Action.buildBoatsmaker:
                SetBlueprint(BoatsMaker);
                break;
        

            // Pausing needs the lock off. Recruiting is allowed while locked.
            case UIButton.Action.pauseselected:
                if(!criticalFeaturesLocked)
                    PauseSelected();
                break;
            case UIButton.Action.recruitselected:
                RecruitSelected();
                break;
            case UIButton.Action.closelargewindow:
                // Hides every active LargeWindow in the scene.
                foreach(LargeWindow lw in GameObject.FindObjectsOfType<LargeWindow>())
                    lw.gameObject.SetActive(false);
                break;
            // Leaves the game-over screen by hiding it and the in-game menu, then going back to
            // the main menu with its own cursor.
            case UIButton.Action.closeGameOverScreen:
                stats.gameOverScreen.SetActive(false);
                GameObject.FindObjectOfType<Menu>().IngameMenu.SetActive(false);
                GameObject.FindObjectOfType<Menu>().MainMenu();
                GameObject.FindObjectOfType<Menu>().MenuCursor.SetActive(true);
                break;
            case UIButton.Action.quickrecruit:
                SetQuickDiscover();
                break;
            case UIButton.Action.quickdeconstruct:
                SetQuickDeconstruct();
                break;
            // Drops any blueprint and closes the large windows before toggling the resource
            // window, so it never opens over a placement.
            case UIButton.Action.openResourceWindow:
                DropBlueprint();
                stats.CloseLargeWindows();
                if(!resourceWindow.activeInHierarchy)
                    resourceWindow.SetActive(true);
                else
                    resourceWindow.SetActive(false);
                break;
            case UIButton.Action.closeResourceWindow:
                resourceWindow.SetActive(false);
                break;
        }
    }

    void CloseBuildMenus()
    {
        HousingBuildMenu.SetActive(false);
        GatheringBuildMenu.SetActive(false);
        WorkingBuildMenu.SetActive(false);
        ServiceBuildMenu.SetActive(false);
    }

    /// <summary>
    /// Starts placing a prefab. It clears quick modes and the selection, replaces any earlier
    /// blueprint, and strips the new copy of its collider, effects, shadow and ground. It then
    /// parents the copy to Cursor3D, so hiding the 3D cursor also hides the blueprint.
    /// </summary>
    void SetBlueprint(GameObject go)
    {
        quickdeconstruct = false;
        quickdiscover = false;
        DynamicWindow.GetComponent<DynamicWindow>().followCursor = false;

        if(selectedBuilding != null)
        {
            selectedBuilding.selectionOutline.SetActive(false);
            selectedBuilding = null;
            BuildingWindow.SetActive(false);
        }

        // Only one blueprint copy exists at a time; the old one is destroyed before the next is
        // made.
        if(blueprintInstance != null)
            Destroy(blueprintInstance);

        // create new blueprint
        blueprintInstance = Instantiate(go);
        Building building = blueprintInstance.GetComponent<Building>();
        building.buildingcollider.SetActive(false); // disable the collider so we don't collide with it

        building.DeactivateEffects();
        building.DisableShadow();
        building.DisableGround();

        blueprintInstance.transform.SetParent(Cursor3D.transform);

        // remember what we are holding
        currentBlueprint = go;

        // Only the snow path blueprint gets the extra SetBlueprint call on its Building.
        if(building.type == Building.Type.snowpath)
        {            
            building.SetBlueprint();
        }

        // The discovery grid is shown only while a blueprint is held; DropBlueprint hides it
        // again.
        discoverygrid.SetActive(true);
    }

    /// <summary>
    /// Public reset used by right click, the resource window and both quick modes. It clears both
    /// modes, destroys and forgets the blueprint and prefab, and hides the tooltip and discovery
    /// grid. Calling it with nothing held is harmless.
    /// </summary>
    public void DropBlueprint()
    {
        quickdeconstruct = false;
        quickdiscover = false;
        DynamicWindow.GetComponent<DynamicWindow>().followCursor = false;

        if(blueprintInstance != null)
        {
            Destroy(blueprintInstance);

            blueprintInstance = null;
        }

        currentBlueprint = null;

        DynamicWindow.SetActive(false);

        discoverygrid.SetActive(false);
    }

    /// <summary>
    /// DropBlueprint already clears both flags, so only the explore flag has to be set. The tooltip
    /// then follows the cursor with the explore hint.
    /// </summary>
    void SetQuickDiscover()
    {
        DropBlueprint();
        quickdiscover = true;
        quickdeconstruct = false;
        DynamicWindow.SetActive(true);
        DynamicWindow.GetComponent<DynamicWindow>().Set("Explore", "explore a house by clicking on it");
        DynamicWindow.GetComponent<DynamicWindow>().followCursor = true;
    }
    void SetQuickDeconstruct()
    {
        DropBlueprint();
        quickdiscover = false;
        quickdeconstruct = true;
        DynamicWindow.SetActive(true);
        DynamicWindow.GetComponent<DynamicWindow>().Set("Deconstruct", "deconstruct buildings by clicking them");
        DynamicWindow.GetComponent<DynamicWindow>().followCursor = true;
    }

    /// <summary>
    /// Toggles a selected building between active and paused, refreshing its window. This only
    /// applies to strongly discovered buildings that are not being built or deconstructed.
    /// </summary>
    void PauseSelected()
    {
        if(selectedBuilding != null 
            && selectedBuilding.discovery == Building.DiscoveryProgress.discoveredstrongly
            && !buildingworld.deconstructprocesses.Contains(selectedBuilding)
            && !buildingworld.buildprocesses.Contains(selectedBuilding))
        {
            if(selectedBuilding.active)
            {
                // Statistics is told before the flag flips.
                stats.Deactivate(selectedBuilding);
                selectedBuilding.active = false;
                BuildingWindow.GetComponent<BuildingWindow>().SetupForBuilding(selectedBuilding);
            }
            else
            {
                stats.Activate(selectedBuilding);
                selectedBuilding.active = true;
                BuildingWindow.GetComponent<BuildingWindow>().SetupForBuilding(selectedBuilding);
            }
        }
    }

    /// <summary>
    /// Queues the selected building for deconstruction. This is skipped while locked, and for
    /// resource depots, buildings not strongly discovered, and buildings already being built or
    /// deconstructed.
    /// </summary>
    void DeconstructSelected()
    {
		if(criticalFeaturesLocked)
			return;

        if(selectedBuilding != null 
            && selectedBuilding.type != Building.Type.resourcedepot
            && selectedBuilding.discovery == Building.DiscoveryProgress.discoveredstrongly
            && !buildingworld.deconstructprocesses.Contains(selectedBuilding)
            && !buildingworld.buildprocesses.Contains(selectedBuilding))
        {
            if(stats.difficulty != 3)
            {
                // The building's workforce is charged up front. With 5 workforce and a requirement
                // of 3, 2 remains; with 2 and a requirement of 3, nothing happens and no message
                // is shown.
                if(stats.workforce >= selectedBuilding.requiredWorkforce)
                {
                    stats.workforce -= selectedBuilding.requiredWorkforce;
                    buildingworld.deconstructprocesses.Add(selectedBuilding);
                    selectedBuilding.SetDeconstructing();
                
                    // Only active buildings are removed from the active statistics, so a paused
                    // building is not deactivated twice.
                    if(selectedBuilding.active)
                        stats.Deactivate(selectedBuilding);

                    Instantiate(DeconstructSound);
                }
            }
            else
            {
                if(stats.workforce >= selectedBuilding.realisticWorkforce)
                {
                    stats.workforce -= selectedBuilding.realisticWorkforce;
                    buildingworld.deconstructprocesses.Add(selectedBuilding);
                    selectedBuilding.SetDeconstructing();
                    
                    if(selectedBuilding.active)
                        stats.Deactivate(selectedBuilding);

                    Instantiate(DeconstructSound);
                }
            }
        }
    }

    /// <summary>
    /// Recruits once from a tent that is recruitable and at least partly discovered. Clearing
    /// recruitable first means the same tent can never pay out again. The gained resources are then
    /// applied and the large popup is shown.
    /// </summary>
    void RecruitSelected()
    {
        if(selectedBuilding != null 
            && selectedBuilding.type == Building.Type.tent
            && selectedBuilding.recruitable 
            && selectedBuilding.discovery != Building.DiscoveryProgress.undiscovered) // only recruit tents
        {
            selectedBuilding.recruitable = false;

            stats.TakeResourcesFromDiscovery();

            LargePopupWindow.SetActive(true);
        }
    }

    /// <summary>
    /// Public selection entry. It hides the previous outline, then either shows the window and
    /// outline for the new building or, given null, clears the selection and hides the window.
    /// </summary>
    public void Select(Building selection)
    {
        // deselect remembered building
        if(selectedBuilding != null)
            selectedBuilding.selectionOutline.SetActive(false);

        if(selection != null)
        {
            selectedBuilding = selection;
            BuildingWindow.SetActive(true);
            BuildingWindow.GetComponent<BuildingWindow>().SetupForBuilding(selection);
            selectedBuilding.selectionOutline.SetActive(true);
        }
        else
        {
            selectedBuilding = null;
            BuildingWindow.SetActive(false);
        }
    }
}
