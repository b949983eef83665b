/*
 * Plays a new game through Play.Do commands (clicks, moves, scrolls, waits, keys and right clicks)
 * and checks the scene's components afterwards: cursor, figures, build queues, clock, windows,
 * sounds and console output. World clicks use the same x and z numbers as the buildings, so At can
 * fetch what a click placed or found. Each test starts with Play.NewGame. Settings and the console
 * that a test changes are restored in finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// What the player does in a game, each played through the example's commands on the seed-1 village:
/// graveyard at (-2, -2) covering -4..0, houses at (-2, -7), (7, -3), (-7, -1), (2, 7)...
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// Expression-bodied, so every access looks the cursor up again and never keeps one from a
    /// previous game.
    /// </summary>
    static WorldCursor Cursor => Play.Find<WorldCursor>();
    static Statistics Stats => Play.Find<Statistics>();

    /// <summary>
    /// The dynamic window shows the hovered or held tool; tests compare its title with names such
    /// as "Camp", "Explore" and "Deconstruct".
    /// </summary>
    static string Title => Cursor.DynamicWindow.GetComponent<DynamicWindow>().title.text;

    /// <summary>
    /// Only meaningful while a blueprint is held. Its y is 1 wherever the cursor is.
    /// </summary>
    static Vector3 Blueprint => Cursor.blueprintInstance.transform.position;

    /// <summary>
    /// Exact float comparison works because placed positions snap to whole numbers: a move to
    /// (10.4, 9.6) puts the blueprint at (10, 10). The held blueprint is also a Building and is
    /// skipped, so hovering over a spot is not mistaken for something built there. A null result is
    /// how the tests see a refused placement.
    /// </summary>
    static Building At(float x, float z)
    {
        foreach (Building b in Object.FindObjectsOfType<Building>())
            if (b.gameObject != Cursor.blueprintInstance && b.transform.position.x == x && b.transform.position.z == z)
                return b;
        return null;
    }

    /// <summary>
    /// Counts snow paths inside an inclusive box, again skipping the blueprint. For example, the 3
    /// by 3 box x -3..-1, z -8..-6 around the house at (-2, -7) yields 9 after that house is
    /// deconstructed.
    /// </summary>
    static int SnowPaths(int x0, int x1, int z0, int z1)
    {
        int n = 0;
        foreach (Building b in Object.FindObjectsOfType<Building>())
            if (b.type == Building.Type.snowpath && b.gameObject != Cursor.blueprintInstance
                && b.transform.position.x >= x0 && b.transform.position.x <= x1
                && b.transform.position.z >= z0 && b.transform.position.z <= z1)
                n++;
        return n;
    }

    [Fact]
    public void BuildMenusOpenOneAtATimeAndTheBlueprintFollowsTurnsAndDrops()
    {
        Play.NewGame();
        WorldCursor c = Cursor;
        GameObject[] menus = { c.HousingBuildMenu, c.GatheringBuildMenu, c.WorkingBuildMenu, c.ServiceBuildMenu };
        for (int i = 0; i < menus.Length; i++)
        {
            // The menu buttons sit at x 36, 39, 42 and 45 on row 22. For i = 2 the click is at
            // (42, 22), and only the third menu may be active afterwards.
            Play.Do("click " + (36 + 3 * i) + " 22");
            for (int j = 0; j < menus.Length; j++)
                Assert.Equal(i == j, menus[j].activeSelf);
        }
        // The loop ends with the service menu open. Clicking its button (45) again closes it, so
        // no menu is left active.
        Play.Do("click 45 22");
        Assert.DoesNotContain(menus, m => m.activeSelf);

        // The housing menu's first entry at (36, 18) picks up a tent blueprint, which then follows
        // the cursor to (10, 10).
        Play.Do("click 36 22", "click 36 18", "move 10 10");
        Assert.Equal(Building.Type.tent, c.blueprintInstance.GetComponent<Building>().type);
        Assert.Equal(new Vector3(10, 1, 10), Blueprint);
        Assert.True(c.DynamicWindow.activeSelf);
        Assert.Equal("Camp", Title);
        // The cost is listed one material per line: workforce, textile and wood.
        Assert.Equal("2 workforce\n3 textile\n1 wood", c.DynamicWindow.GetComponent<DynamicWindow>().description.text);

        // One scroll step turns the blueprint 90 degrees and the opposite step turns it back. The
        // comparison uses 3 decimal places.
        Play.Do("scroll 1");
        Assert.Equal(90, c.blueprintInstance.transform.rotation.eulerAngles.y, 3);
        Play.Do("scroll -1");
        Assert.Equal(0, c.blueprintInstance.transform.rotation.eulerAngles.y, 3);

        // Kept so the test can show that the right click destroys the blueprint object itself; a
        // destroyed Unity object compares equal to null.
        GameObject held = c.blueprintInstance;
        Play.Do("rightclick 10 10");
        Assert.True(held == null);
        Assert.True(c.blueprintInstance == null);
        Assert.False(c.DynamicWindow.activeSelf);
        // Cancelling the blueprint queues nothing.
        Assert.Empty(Play.Find<BuildingWorld>().buildprocesses);
    }

    [Fact]
    public void PlacingSnapsFindsAFreeSpotMustBorderTheVillageAndARefusalShakesTheScreen()
    {
        Play.NewGame();
        Statistics s = Stats;
        BuildingWorld world = Play.Find<BuildingWorld>();
        // Exactly the tent's workforce and textile, so cost is not the reason for the refusal that
        // follows.
        s.workforce = 2;
        s.textile = 3;
        Play.Do("click 36 22", "click 36 18", "move 10.4 9.6");
        Assert.Equal(new Vector3(10, 1, 10), Blueprint);

        // Affordable but bordering nothing: refused, and the camera shakes for half a second.
        Play.Do("click 10 10");
        Assert.Empty(world.buildprocesses);
        // Within half a second the camera is still off its resting place at (0, 50, 0). After a
        // 0.6 second wait it is back.
        Play.Do("move 10 10");
        Assert.NotEqual(new Vector3(0, 50, 0), Camera.main.transform.position);
        Play.Do("wait 0.6");
        Assert.Equal(new Vector3(0, 50, 0), Camera.main.transform.position);

        // Over the graveyard the tent moves to the nearest free spot, beside it, and goes there.
        Play.Do("move -2 -2");
        Assert.Equal(new Vector3(2, 1, -2), Blueprint);
        Play.Do("click -2 -2");
        Building tent = Assert.Single(world.buildprocesses);
        Assert.Equal((Building.Type.tent, 2f, -2f), (tent.type, tent.transform.position.x, tent.transform.position.z));
        // The tent's 1 wood leaves 7 of the 8 that a new game holds, the same 8 seen in the snow
        // path test.
        Assert.Equal((0, 0, 7), (s.workforce, s.textile, s.wood));
        // A dust effect appears at the placed spot.
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.gameObject.name == "DustMedium(Clone)"
            && p.transform.position.x == 2 && p.transform.position.z == -2);
        // An accepted placement leaves the camera still.
        Assert.Equal(new Vector3(0, 50, 0), Camera.main.transform.position);
    }

    [Fact]
    public void SnowPathsChainFromTheGraveyardAndDiscoverHousesWeaklyAWoodenPathStrongly()
    {
        Play.NewGame();
        Statistics s = Stats;
        // One beside the graveyard; one bordering nothing is refused (and shakes the screen).
        Play.Do("click 36 26", "click 1 -3", "click 3 -3", "wait 0.6");
        Assert.Equal(1, s.snow);
        Assert.Null(At(3, -3));

        // Paths on paths reach the house at (7, -3): it is found and its four people join.
        Play.Do("click 2 -3", "click 3 -3", "click 4 -3", "click 5 -3");
        Building house = At(7, -3);
        Assert.Equal(5, s.snow);
        Assert.Equal(Building.DiscoveryProgress.discoveredweakly, house.discovery);
        Assert.Equal((1, 1, 1, 1, 2, 1), (s.children, s.women, s.men, s.seniors, s.workforce, s.discoveredHouses));

        // A wooden path needs a strongly discovered neighbour: not the house, nor the snow paths.
        Play.Do("click 39 26", "click 5 -2", "wait 0.6");
        Assert.Null(At(5, -2));
        Assert.Equal((2, 8), (s.workforce, s.wood));
        // Beside the graveyard it finds the house at (-2, -7) strongly.
        Play.Do("click -1 -5");
        Assert.Equal(Building.DiscoveryProgress.discoveredstrongly, At(-2, -7).discovery);
        Assert.Equal((2, 2, 3, 7, 2), (s.children, s.men, s.workforce, s.wood, s.discoveredHouses));
    }

    [Fact]
    public void BackspaceAndTheTimeButtonsMoveTheClockAndFinishTheQueue()
    {
        Play.NewGame();
        TimeManager time = Play.Find<TimeManager>();
        // A path at (-2, -5) is queued, then the right click at (40, 40) drops the tool. The path
        // stays inactive until its turn is done.
        Play.Do("click 36 26", "click -2 -5", "rightclick 40 40");
        Building path = At(-2, -5);
        Assert.False(path.active);
        // Backspace moves the clock one hour, 0 to 1, and that one turn finishes the path.
        Play.Do("key Backspace");
        Assert.Equal(1, time.hours);
        Assert.True(path.active);
        Assert.Empty(Play.Find<BuildingWorld>().buildprocesses);
        // (36, 30) adds one hour and (39, 30) adds eight: 1 + 1 + 8 = 10. The path survives
        // because it is not yet midnight.
        Play.Do("click 36 30", "click 39 30");
        Assert.Equal(10, time.hours);
        Assert.True(path != null);
        // (42, 30) runs the clock to midnight, hour 24, and the midnight destroys the snow path.
        Play.Do("click 42 30");
        Assert.Equal(24, time.hours);
        Assert.True(path == null);
    }

    [Fact]
    public void SelectingShowsTheBuildingsWindowAndPausingTakesAProducerOutOfTheFigures()
    {
        Play.NewGame();
        Statistics s = Stats;
        BuildingWindow window = Cursor.BuildingWindow.GetComponent<BuildingWindow>();
        // The graveyard at its centre opens its window with icon 0 and no pause button.
        Play.Do("click -2 -2");
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Graveyard", window.title.text);
        Assert.StartsWith("church, graveyard and resource depot", window.description.text);
        Assert.Same(window.icons[0], window.icon.sprite);
        Assert.False(window.pause.gameObject.activeSelf);
        // A click on empty ground closes the window.
        Play.Do("click 20 20");
        Assert.False(window.gameObject.activeSelf);

        // A lumberjack beside the graveyard, finished after its three turns.
        s.workforce = 2;
        // Gathering menu (39, 22), first entry (36, 18): a lumberjack at (2, -2), affordable once
        // workforce is 2. After the tool is dropped, three one-hour steps finish it.
        Play.Do("click 39 22", "click 36 18", "click 2 -2", "rightclick 40 40", "click 36 30", "click 36 30", "click 36 30");
        Assert.Equal(1, s.lumberjacks);
        Play.Do("click 2 -2");
        Assert.Equal("Lumberjack", window.title.text);
        Assert.EndsWith("1 of these are currently active", window.description.text);
        Assert.Same(window.icons[8], window.icon.sprite);
        Assert.True(window.pause.gameObject.activeSelf);
        // An active producer shows the pause sprite on its button.
        Assert.Same(window.pauseSprite, window.buttonrenderer.sprite);

        // The button at (36, 10) toggles the selection. Pausing makes the building inactive,
        // removes it from the lumberjack count and changes both the sprite and the active count in
        // the text. A second click restores them.
        Play.Do("click 36 10");
        Assert.Equal(0, s.lumberjacks);
        Assert.False(At(2, -2).active);
        Assert.Same(window.playSprite, window.buttonrenderer.sprite);
        Assert.EndsWith("0 of these are currently active", window.description.text);
        Play.Do("click 36 10");
        Assert.Equal(1, s.lumberjacks);
        Assert.Same(window.pauseSprite, window.buttonrenderer.sprite);
    }

    [Fact]
    public void QuickExploreSelectsAndQuickDeconstructGivesTheMaterialsBackAndLeavesSnow()
    {
        Play.NewGame();
        Statistics s = Stats;
        // (42, 26) is the explore tool. Clicking with it selects the house and opens its window,
        // and workforce stays at 0.
        Play.Do("click 42 26", "move 10 10");
        Assert.True(Cursor.DynamicWindow.activeSelf);
        Assert.Equal("Explore", Title);
        Play.Do("click -2 -7");
        Assert.Equal("Village house", Cursor.BuildingWindow.GetComponent<BuildingWindow>().title.text);
        Assert.Equal(0, s.workforce);

        // Found weakly, then strongly by a wooden path; an hour refills the workforce to 2.
        Play.Do("click 36 26", "click -2 -5", "click 39 26", "click -1 -5", "rightclick 40 40", "click 36 30");
        Building house = At(-2, -7);
        // (45, 26) is the deconstruct tool.
        Play.Do("click 45 26", "move 10 10");
        Assert.Equal("Deconstruct", Title);
        Play.Do("click -2 -7");
        // The house is queued for removal and the workforce is spent to 0.
        Assert.Equal(new[] { house }, Play.Find<BuildingWorld>().deconstructprocesses);
        Assert.Equal(0, s.workforce);
        // Like building, removal takes three one-hour turns: the house remains after two hours and
        // is gone after the third.
        Play.Do("click 36 30", "click 36 30");
        Assert.True(house != null);
        Play.Do("click 36 30");
        Assert.True(house == null);
        // Its materials come back into stock, and its 3 by 3 footprint is covered with snow paths.
        Assert.Equal((4, 17, 2, 1, 1), (s.textile, s.wood, s.stone, s.glass, s.tools));
        Assert.Equal(9, SnowPaths(-3, -1, -8, -6));
    }

    [Fact]
    public void TheQuestLogFollowsThePlayerAndTheTutorialOpensOnceWhileHelpIsOn()
    {
        Play.NewGame();
        QuestLog log = Play.Find<QuestLog>();
        // The first quest is shown from the start and the tutorial stays closed until a quest is
        // completed.
        Assert.Equal("build a path at the graveyard in the center", log.Description.text);
        Assert.False(log.TutorialWindow.activeSelf);
        // The first path completes the quest. The short wait lets the log move on and open the
        // tutorial, because the help overlay is on.
        Play.Do("click 36 26", "click 1 -3", "wait 0.1");
        Assert.Equal("fastforward one hour", log.Description.text);
        Assert.True(log.TutorialWindow.activeSelf);

        // Its close button closes every large window.
        Cursor.LargePopupWindow.SetActive(true);
        Play.Do("click 39 2");
        Assert.False(log.TutorialWindow.activeSelf);
        Assert.False(Cursor.LargePopupWindow.activeSelf);

        // The dig tool is still held after these interface clicks, so the click on (-2, -5) places
        // a path. The next quest does not open the tutorial again.
        Play.Do("click 36 30", "wait 0.1");
        Assert.Equal("build a temporary path towards a house", log.Description.text);
        Play.Do("click -2 -5", "wait 0.1");
        Assert.Equal("gather enough people for 5 workforce", log.Description.text);
        Assert.False(log.TutorialWindow.activeSelf);

        // With the help overlay off, the quest still advances but no tutorial opens. The finally
        // block sets the overlay back to true for later tests.
        GlobalSettings.instance().showHelpOverlay = false;
        try
        {
            Play.NewGame();
            Play.Do("click 36 26", "click 1 -3", "wait 0.1");
            Assert.Equal("fastforward one hour", Play.Find<QuestLog>().Description.text);
            Assert.False(Play.Find<QuestLog>().TutorialWindow.activeSelf);
        }
        finally
        {
            GlobalSettings.instance().showHelpOverlay = true;
        }
    }

    [Fact]
    public void TheResourceWindowShowsTheEstimatesAndTheBarsFollowTheDay()
    {
        Play.NewGame();
        Statistics s = Stats;
        GameObject resources = Cursor.resourceWindow;
        ResourceWindow window = resources.GetComponent<ResourceWindow>();
        // The house at (-2, -7) is found: four people, five places; six more children come.
        Play.Do("click 36 26", "click -2 -5", "rightclick 40 40", "wait 0.1");
        s.children += 6;
        Assert.True(Play.Find<QuestLog>().TutorialWindow.activeSelf);

        // Opening it closes the large windows; its button toggles it, its close button closes it.
        Play.Do("click 48 26", "move 40 40");
        Assert.True(resources.activeSelf);
        Assert.False(Play.Find<QuestLog>().TutorialWindow.activeSelf);
        Assert.Equal("5 people can live in houses", window.livingSpace.text);
        Assert.Equal("5 can live in a warm home", window.heat.text);
        // Ten people minus five warm places leaves five freezing, and the required water is one
        // per person.
        Assert.Equal("5 people freeze", window.freezingCount.text);
        Assert.Equal("10 water is required", window.waterRequired.text);
        // Its button closes it again. After reopening, its close button at (45, 2) closes it too.
        Play.Do("click 48 26");
        Assert.False(resources.activeSelf);
        Play.Do("click 48 26", "click 45 2");
        Assert.False(resources.activeSelf);

        // At midnight five freeze: heat 0.5; nothing to drink or eat; nobody sick.
        SaturationDisplay bars = Play.Find<SaturationDisplay>();
        // Before midnight the heat bar is at full scale, 2.
        Play.Do("wait 1.1");
        Assert.Equal(2f, bars.heatsat.bar.transform.localScale.x);
        // At midnight five of ten are warm, so heat is 0.5. Each bar's x scale is its saturation
        // times 2, which gives 1 for heat and 2 for the full medical figure.
        Play.Do("click 42 30", "wait 1.1");
        Assert.Equal((0.5f, 0f, 0f, 1f), (s.heatsaturation, s.watersaturation, s.foodsaturation, s.medicsaturation));
        Assert.Equal((1f, 0f, 0f, 2f), (bars.heatsat.bar.transform.localScale.x, bars.watersat.bar.transform.localScale.x,
            bars.foodsat.bar.transform.localScale.x, bars.medicsat.bar.transform.localScale.x));
    }

    [Fact]
    public void HoveringEnlargesAButtonShowsItsTooltipAndTheMaterialIconsTooltip()
    {
        Play.NewGame();
        // The dig path button is found by its action rather than by its position.
        UIButton dig = System.Array.Find(Object.FindObjectsOfType<UIButton>(), b => b.action == UIButton.Action.digsnowpath);
        MaterialIconDisplay icon = Play.Find<MaterialIconDisplay>();
        Play.Do("move 36 26");
        // Hovering scales the button to 1.1 and shows the tool's title. Moving away restores scale
        // 1 and hides the window.
        Assert.Equal(new Vector3(1.1f, 1.1f, 1.1f), dig.transform.localScale);
        Assert.True(Cursor.DynamicWindow.activeSelf);
        Assert.Equal("Dig a path", Title);
        Play.Do("move 20 20");
        Assert.Equal(Vector3.one, dig.transform.localScale);
        Assert.False(Cursor.DynamicWindow.activeSelf);

        Assert.False(icon.tooltip.activeSelf);
        // The material icon at (36, -4) shows its tooltip after a short wait and hides it after
        // the cursor leaves.
        Play.Do("move 36 -4", "wait 0.05");
        Assert.True(icon.tooltip.activeSelf);
        Play.Do("move 20 20", "wait 0.05");
        Assert.False(icon.tooltip.activeSelf);
    }

    /// <summary>
    /// Runs the command and returns the names of the sounds it made, once they have started and
    /// removed themselves, each checked for its volume.
    /// </summary>
    static List<string> Sounds(string command)
    {
        // Names and AudioSources are collected before the wait, because the Sound components are
        // destroyed during it. Reading the volumes afterwards requires the AudioSources to outlive
        // their Sound components.
        Play.Do(command);
        Sound[] sounds = Object.FindObjectsOfType<Sound>();
        List<string> names = new List<string>();
        foreach (Sound sound in sounds)
            names.Add(sound.gameObject.name);
        AudioSource[] sources = System.Array.ConvertAll(sounds, sound => sound.GetComponent<AudioSource>());
        Play.Do("wait 0.05");
        foreach (Sound sound in sounds)
            Assert.True(sound == null);
        foreach (AudioSource source in sources)
            Assert.InRange(source.volume, 0.3f, 0.5f);
        // Sorted, so the order in which FindObjectsOfType returns the sounds does not matter.
        names.Sort();
        return names;
    }

    [Fact]
    public void ClickSelectBuildAndDeconstructMakeSoundsThatRemoveThemselves()
    {
        Play.NewGame();
        // Set to 0.5 for the volume check and put back to 1 in the finally block.
        GlobalSettings.instance().sounds = 0.5f;
        try
        {
            Assert.Equal(new[] { "ClickSound(Clone)" }, Sounds("click 36 26"));
            Assert.Equal(new[] { "BuildSound(Clone)" }, Sounds("click -2 -5"));
            // The wooden path at (-1, -5) is built and finished by an hour, which gives the
            // deconstruct click something to remove.
            Play.Do("click 39 26", "click -1 -5", "rightclick 40 40", "click 36 30");
            Assert.Equal(new[] { "SelectSound(Clone)" }, Sounds("click -2 -2"));
            Play.Do("click 45 26");
            // A deconstruct click makes both a deconstruct sound and a select sound. The names are
            // sorted, so they are listed alphabetically.
            Assert.Equal(new[] { "DeconstructSound(Clone)", "SelectSound(Clone)" }, Sounds("click -1 -5"));
        }
        finally
        {
            GlobalSettings.instance().sounds = 1;
        }
    }

    [Fact]
    public void AStoneHouseThatAloneKeepsEveryoneWarmUnlocksTheAchievement()
    {
        Play.NewGame();
        Statistics s = Stats;
        // Six people, four of them men: the workforce refills to 4 each hour. Two stone houses, an
        // hour apart.
        s.men = 4;
        // Four men and two children, so the workforce refills to 4 each hour. The 12 stone pays
        // for both houses.
        s.children = 2;
        s.workforce = 4;
        s.stone = 12;
        // Housing menu, third entry (42, 18): a stone house at (2, -2), one hour, then a second at
        // (-2, 2). The tool is dropped and both houses stay queued.
        Play.Do("click 36 22", "click 42 18", "click 2 -2", "click 36 30", "click -2 2", "rightclick 40 40");
        Assert.Equal(2, Play.Find<BuildingWorld>().buildprocesses.Count);
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        // The achievement is written to the console, so console output is captured here and
        // restored in the finally block.
        System.Console.SetOut(output);
        try
        {
            // The first finishes at hour 6: three places for six people; the second makes six.
            Play.Do("click 36 30", "click 36 30", "click 36 30", "click 36 30", "click 36 30");
            Assert.Equal(1, s.stonehouses);
            Assert.DoesNotContain("ach_economical", output.ToString());
            Play.Do("click 36 30");
            Assert.Equal(2, s.stonehouses);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        // Checked on the captured text once the console is restored.
        Assert.Contains("achievement unlocked: ach_economical", output.ToString());
    }
}
