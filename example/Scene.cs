/*
 * Builds in code every GameObject the game reads: the camera, the ground, the managers, the
 * in-game UI tree and the inactive building, sound and dust prefabs. Small helpers each create a
 * child at a given point or at its parent's position, attach one component, and often hide it
 * through Inactive. Buttons are UIButtons with 2 x 2 colliders on the UI layer, laid out in a grid
 * three units apart. Every cross-reference between components is assigned at the end, once all
 * objects exist, so all fields are filled before Program runs the first frame.
 */
using UnityEngine;

/// <summary>
/// The game's scene and prefabs, as Unity would load them: every object the game's fields expect,
/// wired as the inspector wires them. Missing art is a blank Sprite, Material or Mesh. Layers: 5 UI,
/// 8 ground, 9 buildings. The UI lies just under the camera (y = 45), right of the 64 x 64 map.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer: UI is 32, ground is 256 and buildings is 512.
    /// </summary>
    const int UILayer = 5, GroundLayer = 8, BuildingsLayer = 9;

    public static void Build()
    {
        // At y = 50 and turned 90 degrees about x, the camera looks straight down, so world x and
        // z map to the screen; Program.Point relies on this.
        GameObject camera = Make("Main Camera", null, 0, 50, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.AddComponent<Camera>();
        // CameraMovement records this position as its rest position in its Start.
        camera.AddComponent<CameraMovement>();

        GameObject groundObject = Make("Ground", null, 0, 0, 0);
        groundObject.layer = GroundLayer;
        Ground ground = groundObject.AddComponent<Ground>();
        ground.width = 64;
        ground.height = 64;
        // The collider is 64 x 1 x 64, centred half a unit down, so its top face lies at y = 0
        // across the whole map.
        Box(groundObject, new Vector3(64, 1, 64)).center = new Vector3(0, -0.5f, 0);
        // This is an empty Mesh; Ground.UpdateMeshHeight writes its vertices.
        groundObject.AddComponent<MeshFilter>().mesh = new Mesh();

        BuildingWorld world = Make("BuildingWorld", null, 0, 0, 0).AddComponent<BuildingWorld>();
        Statistics stats = Make("Statistics", null, 0, 0, 0).AddComponent<Statistics>();
        TimeManager time = Make("TimeManager", null, 0, 0, 0).AddComponent<TimeManager>();
        Menu menu = Make("Menu", null, 0, 0, 0).AddComponent<Menu>();
        // Placed at the UI height of 45, like the other screen elements.
        menu.MainMenuWindow = Make("MainMenuWindow", null, 0, 45, 0);
        menu.MainMenuWindow.AddComponent<TextMesh>().text = "Main menu";
        menu.MenuCursor = Make("MenuCursor", null, 0, 45, 0);
        SavingFeedback feedback = Make("SavingFeedback", null, 0, 45, -10).AddComponent<SavingFeedback>();
        // The text is a child TextMesh placed at the feedback's own position.
        feedback.text = Text("SavingText", feedback.transform);

        // This is the root of the in-game UI; it is hidden at the end of Build, which hides all
        // its children, until Menu.ShowGame activates it.
        GameObject ingame = Make("IngameMenu", null, 0, 0, 0);
        Transform ui = ingame.transform;
        WorldCursor cursor = Make("WorldCursor", ui, 0, 0, 0).AddComponent<WorldCursor>();
        cursor.Cursor3D = Make("Cursor3D", cursor.transform, 0, 0, 0);
        cursor.Cursor2D = Make("Cursor2D", cursor.transform, 0, 0, 0);
        // The discovery grid starts hidden.
        cursor.discoverygrid = Inactive(Make("DiscoveryGrid", ui, 0, 0, 0));
        // Placed at screen point (36, -20).
        QuestLog questlog = Make("QuestLog", ui, 36, 45, -20).AddComponent<QuestLog>();
        questlog.Title = Text("QuestTitle", questlog.transform);
        questlog.Description = Text("QuestDescription", questlog.transform);
        questlog.Overlay = Picture("QuestOverlay", questlog.transform);

        // The tutorial and popup windows get LargeWindow, so Statistics.CloseLargeWindows can hide
        // them; the game over screen has no LargeWindow and is not hidden that way.
        questlog.TutorialWindow = Window("TutorialWindow", ui, 39, true, UIButton.Action.closelargewindow);
        cursor.LargePopupWindow = Window("LargePopupWindow", ui, 36, true, UIButton.Action.closelargewindow);
        // Statistics.Setup hides this screen and ProcessDay shows it when the population dies out.
        stats.gameOverScreen = Window("GameOverScreen", ui, 42, false, UIButton.Action.closeGameOverScreen);

        // The tooltip window is hidden; it moves only when its followCursor flag is set.
        DynamicWindow dynamic = Inactive(Make("DynamicWindow", ui, 0, 45, 0)).AddComponent<DynamicWindow>();
        dynamic.title = Text("TooltipTitle", dynamic.transform);
        dynamic.description = Text("TooltipDescription", dynamic.transform);
        cursor.DynamicWindow = dynamic.gameObject;

        // Hidden at screen point (45, 2); its close button sits at the same point.
        ResourceWindow resources = Inactive(Make("ResourceWindow", ui, 45, 45, 2)).AddComponent<ResourceWindow>();
        Transform r = resources.transform;
        resources.logsBurned = Text("LogsBurned", r);
        resources.woodCollected = Text("WoodCollected", r);
        resources.logsChopped = Text("LogsChopped", r);
        resources.livingSpace = Text("LivingSpace", r);
        resources.heat = Text("Heat", r);
        resources.freezingCount = Text("FreezingCount", r);
        resources.waterRequired = Text("WaterRequired", r);
        resources.snowCollected = Text("SnowCollected", r);
        resources.waterBoiled = Text("WaterBoiled", r);
        resources.foodRequired = Text("FoodRequired", r);
        resources.foodCollected = Text("FoodCollected", r);
        resources.foodCooked = Text("FoodCooked", r);
        resources.temperature = Text("Temperature", r);
        resources.sickPeople = Text("SickPeople", r);
        resources.medicalTreatment = Text("MedicalTreatment", r);
        // The window reads from the same Statistics and TimeManager that the rest of the scene
        // uses.
        resources.stats = stats;
        resources.time = time;
        Button(r, 45, 2, UIButton.Action.closeResourceWindow);
        cursor.resourceWindow = resources.gameObject;

        // Placed at (50, -20) with four bars, one for each saturation in Statistics.
        SaturationDisplay saturation = Make("SaturationDisplay", ui, 50, 45, -20).AddComponent<SaturationDisplay>();
        saturation.stats = stats;
        // Each Bar gets a Fill child and a Delta child, both at the bar's position.
        saturation.heatsat = Bar("HeatBar", saturation.transform);
        saturation.watersat = Bar("WaterBar", saturation.transform);
        saturation.foodsat = Bar("FoodBar", saturation.transform);
        saturation.medicsat = Bar("MedicBar", saturation.transform);

        // Hidden at (36, 10); its pause button sits at the same point.
        BuildingWindow window = Inactive(Make("BuildingWindow", ui, 36, 45, 10)).AddComponent<BuildingWindow>();
        window.title = Text("BuildingTitle", window.transform);
        window.description = Text("BuildingDescription", window.transform);
        window.pause = Button(window.transform, 36, 10, UIButton.Action.pauseselected);
        // The pause button carries the SpriteRenderer that the window holds as buttonrenderer,
        // beside the pauseSprite and playSprite art.
        window.buttonrenderer = window.pause.gameObject.AddComponent<SpriteRenderer>();
        window.pauseSprite = Blank<Sprite>("pause");
        window.playSprite = Blank<Sprite>("play");
        window.icon = Picture("BuildingIcon", window.transform);
        // Eighteen blank icons, named icon0 to icon17.
        window.icons = new Sprite[18];
        for (int i = 0; i < window.icons.Length; i++)
            window.icons[i] = Blank<Sprite>("icon" + i);
        window.stats = stats;
        // The recruit button sits three units to the right of pause.
        Button(window.transform, 39, 10, UIButton.Action.recruitselected);
        cursor.BuildingWindow = window.gameObject;

        // This icon has a UI-layer collider like a button but no UIButton, and its tooltip starts
        // hidden.
        GameObject icon = Make("MaterialIcon", ui, 36, 45, -4);
        icon.layer = UILayer;
        Box(icon, new Vector3(2, 1, 2));
        MaterialIconDisplay display = icon.AddComponent<MaterialIconDisplay>();
        display.tooltip = Inactive(Picture("MaterialTooltip", icon.transform).gameObject);

        // The button grid uses columns x = 36, 39, 42, 45 and 48 and rows z = 30, 26 and 22. Each
        // collider is 2 wide, which leaves a 1-unit gap between buttons.
        Button(ui, 36, 30, UIButton.Action.advanceonehour);
        Button(ui, 39, 30, UIButton.Action.advanceday);
        Button(ui, 42, 30, UIButton.Action.advanceweek);
        Button(ui, 36, 26, UIButton.Action.digsnowpath);
        Button(ui, 39, 26, UIButton.Action.buildpath);
        Button(ui, 42, 26, UIButton.Action.quickrecruit);
        Button(ui, 45, 26, UIButton.Action.quickdeconstruct);
        Button(ui, 48, 26, UIButton.Action.openResourceWindow);
        Button(ui, 36, 22, UIButton.Action.housingbuildcategory);
        Button(ui, 39, 22, UIButton.Action.gatheringbuildcategory);
        Button(ui, 42, 22, UIButton.Action.workingbuildcategory);
        Button(ui, 45, 22, UIButton.Action.servicebuildcategory);
        // Each build menu puts its buttons in one row from x = 36; WorkingBuildMenu's five, for
        // example, land at 36, 39, 42, 45 and 48.
        cursor.HousingBuildMenu = BuildMenu("HousingBuildMenu", ui, UIButton.Action.buildtent,
            UIButton.Action.buildwoodenhouse, UIButton.Action.buildstonehouse);
        cursor.GatheringBuildMenu = BuildMenu("GatheringBuildMenu", ui, UIButton.Action.buildlumberjack,
            UIButton.Action.buildtrapper, UIButton.Action.buildsnowcollector, UIButton.Action.buildgreenhouse);
        cursor.WorkingBuildMenu = BuildMenu("WorkingBuildMenu", ui, UIButton.Action.buildwoodcutter,
            UIButton.Action.buildsawmill, UIButton.Action.buildboiler, UIButton.Action.buildcookinghouse,
            UIButton.Action.builddepot);
        cursor.ServiceBuildMenu = BuildMenu("ServiceBuildMenu", ui, UIButton.Action.builddoctor,
            UIButton.Action.buildmedicalcenter, UIButton.Action.buildBoatsmaker);

        // Prefab figures: size, workforce, textile, wood, stone, glass, tools, turns to build and
        // to deconstruct; the realistic figures are twice these.
        cursor.SnowPath = Prefab("SnowPath", Building.Type.snowpath, 1, 1, 0, 0, 0, 0, 0, 0, 1, 1);
        // Traced against the order above: width 1, height 1, workforce 1, textile 0, wood 1, no
        // stone, glass or tools, 1 turn to build and 1 to deconstruct.
        cursor.Path = Prefab("Path", Building.Type.path, 1, 1, 1, 0, 1, 0, 0, 0, 1, 1);
        cursor.Tent = Prefab("Tent", Building.Type.tent, 3, 3, 2, 3, 1, 0, 0, 0, 2, 1);
        cursor.WoodenHouse = Prefab("WoodenHouse", Building.Type.woodhouse, 3, 3, 3, 0, 6, 0, 0, 0, 4, 2);
        cursor.StoneHouse = Prefab("StoneHouse", Building.Type.stonehouse, 3, 3, 4, 0, 2, 6, 0, 0, 6, 3);
        cursor.Depot = Prefab("Depot", Building.Type.depot, 1, 1, 1, 0, 4, 0, 0, 0, 2, 1);
        cursor.Trapper = Prefab("Trapper", Building.Type.trapper, 3, 3, 2, 0, 3, 0, 0, 0, 3, 1);
        cursor.LumberJack = Prefab("LumberJack", Building.Type.lumberjack, 3, 3, 2, 0, 3, 0, 0, 0, 3, 1);
        cursor.WoodCutter = Prefab("WoodCutter", Building.Type.woodcutter, 3, 3, 2, 0, 3, 0, 0, 1, 3, 1);
        cursor.Boiler = Prefab("Boiler", Building.Type.boiler, 3, 3, 2, 0, 2, 2, 0, 0, 3, 1);
        cursor.Cookinghouse = Prefab("Cookinghouse", Building.Type.cookinghouse, 3, 3, 3, 0, 4, 2, 0, 0, 4, 2);
        cursor.Doctor = Prefab("Doctor", Building.Type.doctor, 3, 3, 2, 2, 4, 0, 0, 0, 4, 2);
        // At 3 wide and 5 high, its collider is 3 x 1 x 5.
        cursor.Greenhouse = Prefab("Greenhouse", Building.Type.greenhouse, 3, 5, 3, 0, 4, 0, 4, 0, 5, 2);
        cursor.Sawmill = Prefab("Sawmill", Building.Type.sawmill, 3, 5, 3, 0, 5, 0, 0, 1, 4, 2);
        cursor.BoatsMaker = Prefab("BoatsMaker", Building.Type.boatsmaker, 3, 5, 4, 2, 8, 0, 0, 0, 6, 2);
        cursor.Snowcollector = Prefab("Snowcollector", Building.Type.snowcollector, 5, 5, 2, 2, 2, 0, 0, 0, 2, 1);
        // Its realistic figures come to 12 workforce, 4 textile, 12 wood, 12 stone, 8 glass and 4
        // tools.
        cursor.MedicalCenter = Prefab("MedicalCenter", Building.Type.medicalcenter, 5, 5, 6, 2, 6, 6, 4, 2, 8, 3);
        // These two prefabs go to BuildingWorld, not to the cursor; ResourceDepot has no costs and
        // no build turns at all.
        world.PremadeHouse = Prefab("PremadeHouse", Building.Type.premadehouse, 3, 3, 2, 4, 10, 2, 1, 1, 0, 3);
        world.ResourceDepot = Prefab("ResourceDepot", Building.Type.resourcedepot, 5, 5, 0, 0, 0, 0, 0, 0, 0, 0);
        // The blueprint is a hidden model that lives inside the SnowPath prefab.
        cursor.SnowPath.GetComponent<Building>().customBlueprint =
            Inactive(Model("customBlueprint", cursor.SnowPath.transform));

        // Each sound prefab plays at a pitch from 0.9 to 1.1 and a volume from 0.6 to 1.
        cursor.ClickSound = SoundPrefab("ClickSound");
        cursor.SelectSound = SoundPrefab("SelectSound");
        cursor.BuildSound = SoundPrefab("BuildSound");
        cursor.DeconstructSound = SoundPrefab("DeconstructSound");
        cursor.DustSmallPrefab = DustPrefab("DustSmall");
        cursor.DustMediumPrefab = DustPrefab("DustMedium");
        cursor.DustLargePrefab = DustPrefab("DustLarge");
        // Blank materials stand in for the blueprint, invalid and selection art.
        cursor.blueprint = Blank<Material>("blueprint");
        cursor.invalid = Blank<Material>("invalid");
        cursor.selectionMaterial = Blank<Material>("selection");

        cursor.ground = ground;
        cursor.buildingworld = world;
        cursor.stats = stats;
        cursor.time = time;
        // Masks are built from the layers above, so they must stay in step with the layers set on
        // the colliders.
        cursor.groundmask = 1 << GroundLayer;
        cursor.UIMask = 1 << UILayer;
        cursor.buildingmask = 1 << BuildingsLayer;
        world.ground = ground;
        world.questlog = questlog;
        world.cursor = cursor;
        world.stats = stats;
        world.buildingsmask = 1 << BuildingsLayer;
        world.groundmask = 1 << GroundLayer;
        world.DiscoveryMap = Blank<Material>("DiscoveryMap");
        questlog.stats = stats;
        time.world = world;
        time.stats = stats;
        time.questlog = questlog;
        // The in-game tree is hidden only now, after every child has been built under it.
        menu.IngameMenu = Inactive(ingame);
        menu.world = world;
        menu.questlog = questlog;
        menu.stats = stats;
        menu.time = time;
        menu.savingFeedback = feedback;
    }

    /// <summary>
    /// The world position is set first, and SetParent keeps world positions by default, so a child
    /// sits at the given coordinates whatever its parent's position.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Creates a named object with no content; Screen prints this name for sprites.
    /// </summary>
    static T Blank<T>(string name) where T : Object, new()
    {
        T art = new T();
        art.name = name;
        return art;
    }

    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static TextMesh Text(string name, Transform parent)
    {
        // The TextMesh sits on a child at its parent's position.
        return Make(name, parent, parent.position.x, parent.position.y, parent.position.z).AddComponent<TextMesh>();
    }

    static SpriteRenderer Picture(string name, Transform parent)
    {
        SpriteRenderer renderer = Make(name, parent, parent.position.x, parent.position.y, parent.position.z).AddComponent<SpriteRenderer>();
        renderer.sprite = Blank<Sprite>(name);
        return renderer;
    }

    static GameObject Model(string name, Transform parent)
    {
        GameObject go = Make(name, parent, parent.position.x, parent.position.y, parent.position.z);
        go.AddComponent<MeshRenderer>().material = Blank<Material>(name);
        return go;
    }

    /// <summary>
    /// A button: a UIButton with a 2 x 2 BoxCollider on the UI layer at screen point (x, z).
    /// </summary>
    static UIButton Button(Transform parent, float x, float z, UIButton.Action action)
    {
        // The GameObject is named after its action.
        GameObject go = Make(action.ToString(), parent, x, 45, z);
        go.layer = UILayer;
        // The collider is centred on (x, 45, z), so a click within one unit of x and z in each
        // direction hits it.
        Box(go, new Vector3(2, 1, 2));
        UIButton button = go.AddComponent<UIButton>();
        button.action = action;
        return button;
    }

    /// <summary>
    /// A build menu, hidden until its category button opens it; its buttons in one row at z = 18.
    /// </summary>
    static GameObject BuildMenu(string name, Transform parent, params UIButton.Action[] actions)
    {
        // The buttons are children of the menu, so hiding the menu hides them too.
        GameObject menu = Make(name, parent, 36, 45, 18);
        for (int i = 0; i < actions.Length; i++)
            Button(menu.transform, 36 + 3 * i, 18, actions[i]);
        return Inactive(menu);
    }

    /// <summary>
    /// A hidden window with its close button at screen point (x, 2).
    /// </summary>
    static GameObject Window(string name, Transform parent, float x, bool large, UIButton.Action close)
    {
        // The window sits at (x, 45, 2), with a background picture and its close button at that
        // same point.
        GameObject window = Make(name, parent, x, 45, 2);
        if (large)
            window.AddComponent<LargeWindow>();
        Picture(name + "Background", window.transform);
        Button(window.transform, x, 2, close);
        return Inactive(window);
    }

    static Sliderbar Bar(string name, Transform parent)
    {
        // The bar's Fill and Delta children start at the parent's position.
        Sliderbar bar = Make(name, parent, parent.position.x, parent.position.y, parent.position.z).AddComponent<Sliderbar>();
        bar.bar = Make(name + "Fill", bar.transform, parent.position.x, parent.position.y, parent.position.z);
        bar.delta = Make(name + "Delta", bar.transform, parent.position.x, parent.position.y, parent.position.z);
        return bar;
    }

    static GameObject Prefab(string name, Building.Type type, int width, int height, int workforce, int textile,
        int wood, int stone, int glass, int tools, int turnsToBuild, int turnsToDeconstruct)
    {
        GameObject prefab = Make(name, null, 0, 0, 0);
        Building b = prefab.AddComponent<Building>();
        b.type = type;
        b.width = width;
        b.height = height;
        b.requiredWorkforce = workforce;
        b.textileCost = textile;
        b.woodCost = wood;
        b.stoneCost = stone;
        b.glassCost = glass;
        b.toolsCost = tools;
        // Each realistic figure is twice the normal one; for example, a Tent's 3 textile becomes
        // 6.
        b.realisticWorkforce = 2 * workforce;
        b.realisticTextile = 2 * textile;
        b.realisticWood = 2 * wood;
        b.realisticStone = 2 * stone;
        b.realisticGlass = 2 * glass;
        b.realisticTools = 2 * tools;
        b.turnsToBuild = turnsToBuild;
        b.turnsToDeconstruct = turnsToDeconstruct;
        // The collider lives on a child on the buildings layer, sized width x 1 x height.
        b.buildingcollider = Make("buildingcollider", prefab.transform, 0, 0, 0);
        b.buildingcollider.layer = BuildingsLayer;
        Box(b.buildingcollider, new Vector3(width, 1, height));
        b.ground = Model("ground", prefab.transform);
        // The structure model starts hidden, while the ground, build and outline models stay
        // active inside the inactive prefab.
        b.structure = Inactive(Model("structure", prefab.transform));
        b.build = Model("build", prefab.transform);
        b.selectionOutline = Model("selectionOutline", prefab.transform);
        // Inactive, the prefab takes no part in the scene's updates.
        return Inactive(prefab);
    }

    static GameObject SoundPrefab(string name)
    {
        GameObject prefab = Make(name, null, 0, 0, 0);
        prefab.AddComponent<AudioSource>();
        Sound sound = prefab.AddComponent<Sound>();
        sound.minPitch = 0.9f;
        sound.maxPitch = 1.1f;
        sound.minVolume = 0.6f;
        sound.maxVolume = 1f;
        return Inactive(prefab);
    }

    static GameObject DustPrefab(string name)
    {
        GameObject prefab = Make(name, null, 0, 0, 0);
        // The dust prefab holds only a ParticleSystem and is kept hidden.
        prefab.AddComponent<ParticleSystem>();
        return Inactive(prefab);
    }
}
