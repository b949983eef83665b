/*
 * Switches between the main menu and the running game, and moves the game's state to and from one
 * binary file. NewGame resets world, questlog, stats and time, then sets the difficulty. Save and
 * Load pass one stream through those four in the same order, so the two orders must match. Both a
 * new and a loaded game hide the menu and show the in-game UI.
 */
using UnityEngine;

/// <summary>
/// The main menu, new games and the save files under Application.persistentDataPath.
/// </summary>
public class Menu : MonoBehaviour {
	public GameObject MainMenuWindow;
	public GameObject IngameMenu;
	public GameObject MenuCursor;
	public BuildingWorld world;
	public QuestLog questlog;
	public Statistics stats;
	public TimeManager time;
	public SavingFeedback savingFeedback;

	void Start() {
		MainMenu();
	}

	public void MainMenu() {
		MainMenuWindow.SetActive(true);
	}

	public void NewGame(int difficulty) {
		world.Setup();
		questlog.Setup();
		stats.Setup();
		time.Setup();
		stats.difficulty = difficulty;
		ShowGame();
	}

	/// <summary>
	/// Reports to savingFeedback whether the file could be written.
	/// </summary>
	public void Save(string filename) {
		try {
			using(System.IO.BinaryWriter w = new System.IO.BinaryWriter(System.IO.File.Create(FilePath(filename)))) {
				world.Save(w);
				questlog.Save(w);
				stats.Save(w);
				time.Save(w);
			}
			savingFeedback.SetMsg(filename, true);
		}
		catch(System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException || e is System.ArgumentException) {
			savingFeedback.SetMsg(filename, false);
		}
	}

	public void Load(string filename) {
		// A missing or unreadable file throws out of Load, and ShowGame runs only after all four
		// components have read.
		using(System.IO.BinaryReader r = new System.IO.BinaryReader(System.IO.File.OpenRead(FilePath(filename)))) {
			world.Load(r);
			questlog.Load(r);
			stats.Load(r);
			time.Load(r);
		}
		ShowGame();
	}

	private string FilePath(string filename) {
		return System.IO.Path.Combine(Application.persistentDataPath, filename);
	}

	private void ShowGame() {
		MainMenuWindow.SetActive(false);
		MenuCursor.SetActive(false);
		IngameMenu.SetActive(true);
	}
}
