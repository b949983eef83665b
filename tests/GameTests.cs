/*
 * Plays whole games through Play's text commands and checks the scene that results: the layout,
 * starting statistics and first quest of a new village, a save and load round trip compared
 * through a text snapshot, and a game over that returns to the main menu. Each test starts with
 * Play.NewGame, which restarts the program and seeds the random generator with 1, so the village
 * positions repeat between runs. The scene is static and the assembly turns off parallel tests, so
 * the tests run one after another.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// What the menu does: a new game, save and load, and the way back from a game over.
/// </summary>
public class GameTests
{
    [Fact]
    public void NewGameLaysOutTheVillageAndTheFirstQuest()
    {
        Play.NewGame(3);
        List<Building> houses = new List<Building>();
        Building graveyard = null;
        // The one resourcedepot is taken as the graveyard and every other building goes into
        // houses. If no depot exists, graveyard stays null and the position check below throws,
        // which fails the test.
        foreach (Building b in Object.FindObjectsOfType<Building>())
            if (b.type == Building.Type.resourcedepot)
                graveyard = b;
            else
                houses.Add(b);
        Assert.InRange(graveyard.transform.position.x, -2, 2);
        Assert.InRange(graveyard.transform.position.z, -2, 2);
        Assert.Equal(Building.DiscoveryProgress.discoveredstrongly, graveyard.discovery);
        Assert.Equal(11, houses.Count);
        foreach (Building house in houses)
        {
            Assert.Equal(Building.Type.premadehouse, house.type);
            Assert.Equal(Building.DiscoveryProgress.undiscovered, house.discovery);
            // Each house must lie at least 5 units from the graveyard along x or along z. Each
            // pair of houses must differ by at least 3 on one axis, so houses at (5, 0) and (7, 4)
            // pass on z.
            Assert.True(Mathf.Abs(house.transform.position.x - graveyard.transform.position.x) >= 5
                || Mathf.Abs(house.transform.position.z - graveyard.transform.position.z) >= 5);
            foreach (Building other in houses)
                Assert.True(other == house || Mathf.Abs(house.transform.position.x - other.transform.position.x) >= 3
                    || Mathf.Abs(house.transform.position.z - other.transform.position.z) >= 3);
        }
        string screen = Play.Do("screen");
        Assert.Contains("QuestTitle: Phase 1: group up", screen);
        Assert.Contains("QuestDescription: build a path at the graveyard in the center", screen);
        Assert.DoesNotContain("Main menu", screen);
        Statistics stats = Play.Find<Statistics>();
        // A single tuple compares every starting counter at once. The sixth entry adds the four
        // population groups, so any starting villager fails it.
        Assert.Equal((3, 64, 8, 8, 0, 0, 0), (stats.difficulty, stats.capacity, stats.wood, stats.logs, stats.workforce,
            stats.children + stats.women + stats.men + stats.seniors, stats.coldness));
        Assert.Equal(1f, stats.heatsaturation);
        Assert.Equal(0, Play.Find<TimeManager>().hours);
    }

    /// <summary>
    /// Writes each building's type, position, discovery, active flag and progress, then the queued
    /// build and deconstruct counts, the quest text, the hour and the statistics. Two equal
    /// snapshots therefore mean that all of these came back.
    /// </summary>
    static string Snapshot()
    {
        string state = "";
        foreach (Building b in Object.FindObjectsOfType<Building>())
            state += b.type + " " + b.transform.position + " " + b.discovery + " " + b.active + " " + b.processprogress + "\n";
        Statistics s = Play.Find<Statistics>();
        BuildingWorld world = Play.Find<BuildingWorld>();
        return state + world.buildprocesses.Count + " " + world.deconstructprocesses.Count + " "
            + Play.Find<QuestLog>().Description.text + " " + Play.Find<TimeManager>().hours + " "
            + (s.children, s.women, s.men, s.seniors, s.workforce, s.snow, s.wood, s.logs, s.coldness, s.discoveredHouses);
    }

    [Fact]
    public void SaveThenLoadBringsTheGameBack()
    {
        Play.NewGame();
        // A snow path discovers the house at (-2, -7); after an hour a wooden path is queued.
        Play.Do("click 36 26", "click -2 -5", "rightclick 0 0", "click 36 30", "click 39 26", "click -1 -5",
            "rightclick 0 0", "wait 0.2");
        string saved = Snapshot();
        Assert.Contains("path (-1.0, 0.0, -5.0) discoveredstrongly False 0", saved);
        Assert.Contains("1 0 gather enough people for 5 workforce 1 (1, 1, 1, 1, 1, 1, 7, 8, 0, 1)", saved);
        // The snow path held at the cursor while saving is no building and doesn't come back.
        Play.Do("click 36 26", "move 3 3", "save game-tests", "rightclick 3 3", "click 42 30", "click 36 26", "click 1 -2", "rightclick 0 0", "wait 0.2");
        // The changes made after saving must alter the snapshot, or the equality after loading
        // would prove nothing about the load.
        Assert.NotEqual(saved, Snapshot());
        Assert.Contains("SavingText: game-tests | has been saved.", Play.Do("screen"));
        Play.Do("load game-tests", "wait 0.2");
        Assert.Equal(saved, Snapshot());
        // A path inside a folder that does not exist has to report the failure on screen. Play.Do
        // also fails if the output mentions an Exception.
        Assert.Contains("SavingText: no-such-folder/game | could not be saved | try a different name",
            Play.Do("save no-such-folder/game", "screen"));
    }

    [Fact]
    public void GameOverLeadsBackToTheMainMenu()
    {
        Play.NewGame();
        Statistics stats = Play.Find<Statistics>();
        // With only two men, the click at (42, 30) must leave none and show the game-over screen.
        // The click at (42, 2) must then hide that screen and the in-game menu and bring back the
        // main menu with its cursor.
        stats.men = 2;
        Play.Do("click 42 30");
        Assert.Equal(0, stats.men);
        Assert.True(stats.gameOverScreen.activeSelf);
        Play.Do("click 42 2");
        Menu menu = Play.Find<Menu>();
        Assert.False(stats.gameOverScreen.activeSelf);
        Assert.False(menu.IngameMenu.activeSelf);
        Assert.True(menu.MainMenuWindow.activeSelf);
        Assert.True(menu.MenuCursor.activeSelf);
    }
}
