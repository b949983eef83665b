using UnityEngine;
using Xunit;

/// <summary>
/// Faults that once gave wrong results, each played as the player meets it.
/// </summary>
public class RegressionTests
{
    [Fact]
    public void DeconstructingAVillageHouseCompletesItsQuest()
    {
        Play.NewGame();
        QuestLog log = Play.Find<QuestLog>();
        // Phase 1 on the seed-1 village: a path at the graveyard, an hour, a path to the house at
        // (-7, -1), five paths to the house at (7, -3) for workforce, a wooden path to the house at
        // (-2, -7), whose snow path came first.
        Play.Do("click 36 26", "click -2 -5", "click 36 30", "wait 0.2", "click 36 26", "click -5 -1",
            "click 1 -3", "click 2 -3", "click 3 -3", "click 4 -3", "click 5 -3", "click 39 26", "click -1 -5",
            "wait 0.2");
        Assert.Equal("deconstruct a house to get materials", log.Description.text);
        Play.Do("click 45 26", "click -2 -7", "click 36 30", "click 36 30", "click 36 30", "wait 0.2");
        Assert.Equal("build a temporary camp", log.Description.text);
    }

    [Fact]
    public void LoadingReplacesTheQuestsOfTheGameInPlay()
    {
        Play.NewGame();
        Play.Do("save quest-log", "click 36 26", "click -2 -5", "wait 0.2");
        Assert.Equal("fastforward one hour", Play.Find<QuestLog>().Description.text);
        Play.Do("load quest-log", "wait 0.2");
        Assert.Equal("build a path at the graveyard in the center", Play.Find<QuestLog>().Description.text);
    }

    [Fact]
    public void WarmPlacesShrinkWithTheLogsHeld()
    {
        Play.NewGame();
        Statistics stats = Play.Find<Statistics>();
        stats.tents = 1;
        stats.woodcutters = 2;
        stats.logs = 2;
        Play.Do("click 48 26", "move 40 40");
        Assert.Equal("4 can live in a warm home", Play.Find<ResourceWindow>().heat.text);
    }

    [Fact]
    public void ATurnedLongBuildingLeavesSnowPathsOnItsTurnedFootprint()
    {
        Play.NewGame();
        GameObject mill = Object.Instantiate(Play.Find<WorldCursor>().Sawmill, new Vector3(10, 0, 10), Quaternion.Euler(0, 90, 0));
        Play.Find<BuildingWorld>().FillAreaWithSnowpaths(mill.GetComponent<Building>());
        int paths = 0;
        foreach (Building b in Object.FindObjectsOfType<Building>())
            if (b.type == Building.Type.snowpath)
            {
                paths++;
                Assert.InRange(b.transform.position.x, 8, 12);
                Assert.InRange(b.transform.position.z, 9, 11);
            }
        Assert.Equal(15, paths);
    }
}
