/*
 * Calls the figures' methods directly (CanBuild, Build, Deconstruct, Activate, Deactivate and
 * ProcessDay) with Building components taken from prefabs, and drives the clock through Play.Do to
 * check midnight. Stock sets the stock to whole multiples of the medical center's cost, so one
 * missing unit of any material can be tried. Number reads the leading integer of a resource window
 * text, which lets the window's estimates be compared with what ProcessDay actually does. Quests
 * serializes the quest log so that two moments can be compared byte for byte.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The village's figures (Statistics) and the clock (TimeManager), on the example's scene.
/// </summary>
public class VillageTests
{
    static Building Prefab(Func<WorldCursor, GameObject> pick)
    {
        // Uses the prefab that the cursor refers to, not a scene instance, as a source of type and
        // cost.
        return pick(Play.Find<WorldCursor>()).GetComponent<Building>();
    }

    // The medical center costs 6 workforce, 2 textile, 6 wood, 6 stone, 4 glass and 2 tools.
    static void Stock(Statistics s, int times)
    {
        // Stock(s, 0) empties all six, and Stock(s, 2) holds twice the cost for difficulty 3.
        s.workforce = 6 * times; s.textile = 2 * times; s.wood = 6 * times;
        s.stone = 6 * times; s.glass = 4 * times; s.tools = 2 * times;
    }

    static (int, int, int, int, int, int) Stocks(Statistics s)
    {
        return (s.workforce, s.textile, s.wood, s.stone, s.glass, s.tools);
    }

    static int Number(TextMesh text)
    {
        // Parses the text before the first space, so "5 people freeze" gives 5.
        return int.Parse(text.text.Split(' ')[0]);
    }

    [Fact]
    public void BuildingTakesThePlainOrRealisticCostsAndIsRefusedWhenShort()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        Building center = Prefab(c => c.MedicalCenter);
        // Each lambda removes one unit of one material after a full restock, so every material is
        // shown to block a build on its own.
        Action<Statistics>[] shorts = { x => x.workforce--, x => x.textile--, x => x.wood--,
            x => x.stone--, x => x.glass--, x => x.tools-- };
        foreach (Action<Statistics> shortOf in shorts)
        {
            Stock(s, 1);
            shortOf(s);
            Assert.False(s.CanBuild(center));
        }
        Stock(s, 1);
        Assert.True(s.CanBuild(center));
        s.Build(center);
        Assert.Equal((0, 0, 0, 0, 0, 0), Stocks(s));

        // At difficulty 3 the cost doubles: one set is refused, two sets short of one glass are
        // refused, and two exact sets are spent to zero.
        s.difficulty = 3;
        Stock(s, 1);
        Assert.False(s.CanBuild(center));
        Stock(s, 2);
        s.glass--;
        Assert.False(s.CanBuild(center));
        Stock(s, 2);
        Assert.True(s.CanBuild(center));
        s.Build(center);
        Assert.Equal((0, 0, 0, 0, 0, 0), Stocks(s));
    }

    [Fact]
    public void DeconstructingGivesTheMaterialsBackWithinCapacity()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        Building center = Prefab(c => c.MedicalCenter);
        Stock(s, 0);
        s.Deconstruct(center);
        // From an empty stock, Deconstruct returns every material but workforce.
        Assert.Equal((0, 2, 6, 6, 4, 2), Stocks(s));

        s.difficulty = 3;
        Stock(s, 0);
        s.wood = 60;
        s.Deconstruct(center);
        // Difficulty 3 returns double. Wood would reach 60 + 12 = 72 but stops at the capacity of
        // 64.
        Assert.Equal((0, 4, 64, 12, 8, 4), Stocks(s));
    }

    [Fact]
    public void ActivatingCountsTheBuildingByItsTypeAndADepotAddsCapacity()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        Building house = Prefab(c => c.WoodenHouse), jack = Prefab(c => c.LumberJack),
            depot = Prefab(c => c.Depot), found = Play.Find<BuildingWorld>().PremadeHouse.GetComponent<Building>();
        // The lumberjack is activated twice and counted twice. The depot raises capacity from 64
        // to 80, and the premade house counts as a discovered house.
        foreach (Building b in new[] { house, jack, jack, depot, found })
            s.Activate(b);
        Assert.Equal((0, 1, 0, 2, 0, 80, 1), (s.tents, s.woodenhouses, s.stonehouses, s.lumberjacks,
            s.woodcutters, s.capacity, s.discoveredHouses));
        // Deactivating each one once undoes it: lumberjacks go from 2 to 1 and capacity returns to
        // 64.
        foreach (Building b in new[] { house, jack, depot, found })
            s.Deactivate(b);
        Assert.Equal((0, 0, 0, 1, 0, 64, 0), (s.tents, s.woodenhouses, s.stonehouses, s.lumberjacks,
            s.woodcutters, s.capacity, s.discoveredHouses));
    }

    [Fact]
    public void TheDayProducesAndConsumesAsTheResourceWindowShows()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        s.lumberjacks = 2; s.woodcutters = 1; s.tents = 1; s.boilers = 1; s.cookinghouses = 1; s.trappers = 1;
        s.children = 1; s.women = 2; s.men = 2; s.seniors = 1;
        s.snow = 3;
        s.coldness = 2;
        ResourceWindow window = Play.Find<WorldCursor>().resourceWindow.GetComponent<ResourceWindow>();
        window.gameObject.SetActive(true);
        // The window is opened and a frame is run through Play.Do so its texts are current. Water
        // and food required are 6, one each for the six people.
        Play.Do("move 40 40");
        Assert.Equal((16, 16, 32, 32, 16, 32, 6, 6, 1), (Number(window.logsBurned), Number(window.woodCollected),
            Number(window.logsChopped), Number(window.waterBoiled), Number(window.foodCollected),
            Number(window.foodCooked), Number(window.waterRequired), Number(window.foodRequired),
            Number(window.sickPeople)));
        // Read before the day runs, so the estimates can be compared with its outcome.
        int warm = Number(window.heat), freezing = Number(window.freezingCount);

        // Runs the day over the clock's working hours.
        s.ProcessDay(Play.Find<TimeManager>().worktime);
        // wood 8 + 16 - 8 cut; logs 8 + 32 - 16; snow 3 melted and drunk; 16 raw food cooked, 6 eaten.
        Assert.Equal((16, 24, 0, 0, 0, 10), (s.wood, s.logs, s.snow, s.water, s.rawfood, s.food));
        // Three snow for six people gives water 0.5.
        Assert.Equal((0.5f, 1f, 0f), (s.watersaturation, s.foodsaturation, s.medicsaturation));
        // Each day raises coldness by one, from 2 to 3.
        Assert.Equal(3, s.coldness);
        // The tent's 7 places, scaled by the 8 logs held over the 16 to burn, keep 3 warm.
        Assert.Equal(0.5f, s.heatsaturation);
        // Three are warm and three die: the senior, the child and one woman.
        Assert.Equal((0, 0, 1, 2), (s.seniors, s.children, s.women, s.men));
        // The estimates agree with the outcome: heat equals warm places over the six people,
        // capped at 1, and the freezing count equals the deaths.
        Assert.Equal(Mathf.Min(1f, warm / 6f), s.heatsaturation);
        Assert.Equal(6 - freezing, s.children + s.women + s.men + s.seniors);
    }

    [Fact]
    public void TheColdKillsThoseWithoutWarmPlacesSeniorsFirstAndTheLastDeathEndsTheGame()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        // The starting game is fully supplied, and coldness rises from 0 to 1.
        s.ProcessDay(8);
        Assert.Equal((1f, 1f, 1f, 1f), (s.heatsaturation, s.watersaturation, s.foodsaturation, s.medicsaturation));
        Assert.False(s.gameOverScreen.activeSelf);
        Assert.Equal(1, s.coldness);

        // 2 tents and a found house: 19 places; 12 logs to burn, 8 held: 19 * 8 / 12 = 12 warm.
        s.tents = 2; s.discoveredHouses = 1;
        s.seniors = 2; s.children = 2; s.women = 4; s.men = 7;
        s.ProcessDay(8);
        // 12 warm out of 15 people.
        Assert.Equal(12f / 15, s.heatsaturation);
        // Three die, seniors first: both seniors, then one child.
        Assert.Equal((0, 1, 4, 7), (s.seniors, s.children, s.women, s.men));
        Assert.Equal((0, 2), (s.logs, s.coldness));
        Assert.False(s.gameOverScreen.activeSelf);

        // No logs left: nobody is warm and the last twelve die.
        s.ProcessDay(8);
        Assert.Equal((0, 0, 0, 0), (s.seniors, s.children, s.women, s.men));
        // The day that leaves no one alive shows the game over screen.
        Assert.True(s.gameOverScreen.activeSelf);
    }

    [Fact]
    public void AnHourRefillsTheWorkforceAndFinishesQueuedBuildingsAfterTheirTurns()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        BuildingWorld world = Play.Find<BuildingWorld>();
        // A snow path by the graveyard finds the house at (-2, -7): its four people join.
        Play.Do("click 36 26", "click -2 -5", "rightclick 40 40");
        // The four people give a workforce of 2.
        Assert.Equal((1, 1, 1, 1, 2, 1, 1), (s.children, s.women, s.men, s.seniors, s.workforce,
            s.discoveredHouses, s.snow));
        Building path = Assert.Single(world.buildprocesses);

        // A tent beside the graveyard is refused without textile, then queued and paid.
        Play.Do("click 36 22", "click 36 18", "click 2 -2");
        Assert.Single(world.buildprocesses);
        s.textile = 3;
        Play.Do("click 2 -2");
        Assert.Equal((0, 0, 7), (s.workforce, s.textile, s.wood));
        // Queued in the order placed, so the tent follows the path.
        Building tent = world.buildprocesses[1];

        s.women = 3;
        // With three women and one man the hour refills the workforce to 4.
        Play.Do("click 36 30");
        Assert.Equal((1, 4), (Play.Find<TimeManager>().hours, s.workforce));
        // The path needs one turn and the tent needs two. The tent counts as a tent only when it
        // becomes active.
        Assert.True(path.active);
        Assert.Equal(new[] { tent }, world.buildprocesses);
        Assert.False(tent.active);
        Assert.Equal(0, s.tents);
        Play.Do("click 36 30");
        Assert.Empty(world.buildprocesses);
        Assert.True(tent.active);
        Assert.Equal(1, s.tents);
    }

    static byte[] Quests(QuestLog log)
    {
        // Saves the quest log through its own Save method into memory, so the whole log can be
        // compared byte for byte.
        MemoryStream bytes = new MemoryStream();
        log.Save(new BinaryWriter(bytes));
        return bytes.ToArray();
    }

    static bool SnowPaths()
    {
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<Building>(), b => b.type == Building.Type.snowpath);
    }

    [Fact]
    public void EachMidnightClearsTheSnowPathsRunsTheDayAndAdvancesThePhaseOnce()
    {
        Play.NewGame();
        Statistics s = Play.Find<Statistics>();
        TimeManager time = Play.Find<TimeManager>();
        QuestLog log = Play.Find<QuestLog>();
        // A queued path, the tool dropped, then (39, 30) moves the clock eight hours.
        Play.Do("click 36 26", "click -2 -5", "rightclick 40 40", "click 39 30");
        Assert.Equal((8, 0), (time.hours, s.coldness));
        Assert.True(SnowPaths());
        Assert.Equal("Phase 1: group up", log.Title.text);

        // Midnight moves the clock to 24, raises coldness, removes every snow path, runs the day
        // and moves the quest log to the next phase.
        Play.Do("click 42 30");
        Assert.Equal((24, 1), (time.hours, s.coldness));
        Assert.False(SnowPaths());
        // Four people and no water: the day ran.
        Assert.Equal(0f, s.watersaturation);
        Assert.Equal("Phase 2: gather resources", log.Title.text);

        Play.Do("click 42 30");
        Assert.Equal((48, 2), (time.hours, s.coldness));
        Assert.Equal("Phase 3: adapt to survive the cold", log.Title.text);
        // Calling Phase2 after phase 3 does not move the log back.
        log.Phase2();
        Assert.Equal("Phase 3: adapt to survive the cold", log.Title.text);

        Play.Do("click 42 30");
        Assert.Equal(72, time.hours);
        Assert.Equal("Phase 4: try your best to survive the storm", log.Title.text);
        // Saved at phase 4, then another day passes. The log's bytes are unchanged, so this
        // midnight advances nothing.
        byte[] quests = Quests(log);
        time.SkipDay();
        Assert.Equal(96, time.hours);
        Assert.Equal(quests, Quests(log));
    }
}
