/*
 * Keeps an ordered list of tutorial quests in which only the first is active: its label is shown
 * in Description, and it is dropped once its goal is met. Goals are met either by polling in
 * UpdateQuest, which runs every frame, or through the BuildingDiscovered, BuildingBuilt and
 * BuildingDeconstructed handlers. Setup starts phase 1, and each of Phase2 to Phase4 appends
 * quests only when called in the phase just before, so repeated calls add nothing. Save and Load
 * carry the phase and the remaining quests.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestLog : MonoBehaviour {
	
	/// <summary>
	/// id selects the completion rule in UpdateQuest and the handlers; label is the text shown
	/// while the quest is first.
	/// </summary>
	private class Quest {
		public int id;
		public string label;
		public Quest(int id, string label) {
			this.id = id;
			this.label = label;
		}
	}

	public TextMesh Title;
	public TextMesh Description;
	public SpriteRenderer Overlay;
	private List<Quest> quests = new List<Quest>();
	/// <summary>
	/// Counts down in seconds from 1 to 0 and drives the overlay fade; a newly active quest resets
	/// it to 1.
	/// </summary>
	private float timer = 1f;
	public Statistics stats;
	/// <summary>
	/// Stays 0 until Setup or Load; the Phase methods compare against it, and Load uses it to
	/// restore the title.
	/// </summary>
	private int phase = 0;
	public GameObject TutorialWindow;

	public void Setup() {
		phase = 1;
		Title.text = "Phase 1: group up";
		quests.Clear();
		quests.Add(new Quest(18,"build a path at the graveyard in the center"));
		quests.Add(new Quest(19,"fastforward one hour"));
		quests.Add(new Quest(0,"build a temporary path towards a house"));
		quests.Add(new Quest(1,"gather enough people for 5 workforce"));
		quests.Add(new Quest(2,"build a persistent path to a house"));
		quests.Add(new Quest(3,"deconstruct a house to get materials"));
		quests.Add(new Quest(4,"build a temporary camp"));
		
		timer = 1f;
	}

	/// <summary>
	/// Writes the phase, the quest count, then each id and label in list order; Load reads them
	/// back in this same order.
	/// </summary>
	public void Save(System.IO.BinaryWriter w) {
		w.Write(phase);
		w.Write(quests.Count);
		foreach(Quest q in quests) {
			w.Write(q.id);
			w.Write(q.label);
		}
	}

	/// <summary>
	/// Replaces the quest list with the saved quests.
	/// </summary>
	public void Load(System.IO.BinaryReader r) {
		quests.Clear();
		phase = r.ReadInt32();
		int count = r.ReadInt32();
		for(int i=0; i<count; i++) {
			int id = r.ReadInt32();
			string label = r.ReadString();
			quests.Add(new Quest(id,label));
		}

		// A phase outside 1 to 4 leaves the title unchanged.
		switch(phase) {
			case 1:
				Title.text = "Phase 1: group up";
				break;
			case 2:
				Title.text = "Phase 2: gather resources";
				break;
			case 3:
				Title.text = "Phase 3: adapt to survive the cold";
				break;
			case 4:
				Title.text = "Phase 4: try your best to survive the storm";
				break;
		}
	}

	void Update() {
		if(timer > 0f) {
			timer -= Time.deltaTime;
			if(timer < 0f) {
				timer = 0f;
			}
			// Alpha is recomputed only while the timer runs, so it stays at its last value once
			// the timer reaches 0.
			Overlay.color = new Color(1f,1f,1f,Interpolation.easeBoth(timer));
		}
		if(quests.Count > 0) {
			// Comparing against the shown text detects a newly active quest, whether it follows a
			// removal, a phase change or Load, and restarts the fade. A loaded quest whose label
			// is already shown does not restart it.
			if(!Description.text.Equals(quests[0].label)) {
				timer = 1f;
				Description.text = quests[0].label;
				// The tutorial window opens when the fast-forward quest becomes active and the
				// help overlay setting is on.
				if(GlobalSettings.instance().showHelpOverlay && quests[0].id == 19) {
					TutorialWindow.SetActive(true);
				}
			}
		}
		else {
			Description.text = "";
		}
		UpdateQuest();
	}

	/// <summary>
	/// Ids 0 and 20 have no case here and finish only through the handlers. Id 3's case is empty
	/// for the same reason.
	/// </summary>
	private void UpdateQuest() {
		if(quests.Count == 0) {
			return;
		}
		switch(quests[0].id) {
			case 18: // path to graveyard
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.type == Building.Type.path || b.type == Building.Type.snowpath) {
						// A path or snow path counts only if it is not the WorldCursor's
						// blueprintInstance object.
						if(!FindObjectOfType<WorldCursor>().blueprintInstance.Equals(b.gameObject)) {
							quests.RemoveAt(0);
							return;
						}
					}
				}
				break;
			case 19: // skip 1 hour
				// Any nonzero hours value on the TimeManager completes this quest.
				if(FindObjectOfType<TimeManager>().hours != 0) {
					quests.RemoveAt(0);
				}
				break;
			case 1: // counting people
				if(5 <= stats.workforce) {
					quests.RemoveAt(0);
				}
				break;
			case 2: // build walk path
				foreach(Building b in FindObjectsOfType<Building>()) {
					// Besides BuildingDiscovered with strong set, an active path already in the
					// world completes quest 2.
					if(b.active && b.type == Building.Type.path) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 3: // remove resources
				break;
			case 4: // build tent
				// Polling accepts an active tent, wooden house or stone house, while BuildingBuilt
				// accepts only a tent for this quest.
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && (b.type == Building.Type.tent || b.type == Building.Type.woodhouse || b.type == Building.Type.stonehouse)) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 5: // build lumberjack
				// Ids 5 to 12 and 14 to 17 follow one pattern: the quest ends once any active
				// building of the matching type exists, including one finished before the quest
				// became active.
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.lumberjack) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 6: // build sawmill
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.sawmill) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 7: // build woodcutter
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.woodcutter) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 8: // build wood house
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.woodhouse) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 9: // build snow collector
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.snowcollector) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 10: // build boiler
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.boiler) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 11: // build trapper
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.trapper) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 12: // build cooking
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.cookinghouse) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 13: // rebuild tents
				// Housing capacity, at 5 per wooden house and 3 per stone house, must exceed the
				// total population. For example, 2 wooden houses and 1 stone house give 13, which
				// is enough for 12 people but not for 13.
				if(stats.woodenhouses*5 + stats.stonehouses*3 > stats.children+stats.women+stats.men+stats.seniors) {
					quests.RemoveAt(0);
				}
				break;
			case 14: // build greenhouse
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.greenhouse) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 15: // build doctor
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.doctor) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 16: // build depot
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.depot) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
			case 17: // build medical center
				foreach(Building b in FindObjectsOfType<Building>()) {
					if(b.active && b.type == Building.Type.medicalcenter) {
						quests.RemoveAt(0);
						return;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Appends behind any phase 1 quests still open, so these become active only after those are
	/// done.
	/// </summary>
	public void Phase2() {
		if(phase == 1) {
			phase++;
			Title.text = "Phase 2: gather resources";
			quests.Add(new Quest(5,"build a lumberjack's hut to gather wood"));
			quests.Add(new Quest(6,"build a sawmill to get material for building"));
			quests.Add(new Quest(7,"build a woodcutter to get fuel for ovens"));
			quests.Add(new Quest(8,"build wooden houses"));
			quests.Add(new Quest(9,"build a snow collector"));
			quests.Add(new Quest(10,"build a boiler to get water"));
			quests.Add(new Quest(11,"build a trapper to gather salt and food"));
			quests.Add(new Quest(12,"build a cooking house"));
		}
	}

	public void Phase3() {
		if(phase == 2) {
			phase++;
			Title.text = "Phase 3: adapt to survive the cold";
			quests.Add(new Quest(13,"replace destroyed tents"));
			quests.Add(new Quest(14,"build a greenhouse to get more food"));
			quests.Add(new Quest(15,"build a doctor's house"));
			quests.Add(new Quest(16,"build a resource depot and collect wood"));
		}
	}

	public void Phase4() {
		if(phase == 3) {
			phase++;
			Title.text = "Phase 4: try your best to survive the storm";
			quests.Add(new Quest(17,"build a medical center"));
			quests.Add(new Quest(20,"build a boat builder at the river"));
		}
	}

	/// <summary>
	/// Discovering any building completes quest 0, while quest 2 needs the discovered building to
	/// be strong.
	/// </summary>
	public void BuildingDiscovered(bool strong) {
		if(quests.Count == 0) {
			return;
		}
		if(quests[0].id == 0) {
			quests.RemoveAt(0);
		}
		else if(quests[0].id == 2 && strong) {
			quests.RemoveAt(0);
		}
	}

	/// <summary>
	/// Only the first quest is checked, so a building that matches a later quest does not count
	/// toward it here.
	/// </summary>
	public void BuildingBuilt(Building b) {
		if(quests.Count == 0) {
			return;
		}
		switch(quests[0].id) {
			case 4:
				if(b.type == Building.Type.tent) {
					quests.RemoveAt(0);
				}
				break;
			case 5:
				if(b.type == Building.Type.lumberjack) {
					quests.RemoveAt(0);
				}
				break;
			case 6:
				if(b.type == Building.Type.sawmill) {
					quests.RemoveAt(0);
				}
				break;
			case 7:
				if(b.type == Building.Type.woodcutter) {
					quests.RemoveAt(0);
				}
				break;
			case 8:
				if(b.type == Building.Type.woodhouse) {
					quests.RemoveAt(0);
				}
				break;
			case 9:
				if(b.type == Building.Type.snowcollector) {
					quests.RemoveAt(0);
				}
				break;
			case 10:
				if(b.type == Building.Type.boiler) {
					quests.RemoveAt(0);
				}
				break;
			case 11:
				if(b.type == Building.Type.trapper) {
					quests.RemoveAt(0);
				}
				break;
			case 12:
				if(b.type == Building.Type.cookinghouse) {
					quests.RemoveAt(0);
				}
				break;
			case 14:
				if(b.type == Building.Type.greenhouse) {
					quests.RemoveAt(0);
				}
				break;
			case 15:
				if(b.type == Building.Type.doctor) {
					quests.RemoveAt(0);
				}
				break;
			case 16:
				if(b.type == Building.Type.depot) {
					quests.RemoveAt(0);
				}
				break;
			case 17:
				if(b.type == Building.Type.medicalcenter) {
					quests.RemoveAt(0);
				}
				break;
			case 20:
				if(b.type == Building.Type.boatsmaker) {
					quests.RemoveAt(0);
				}
				break;
		}
	}

	/// <summary>
	/// Only deconstructing a premade house completes quest 3, which has no polling check.
	/// </summary>
	public void BuildingDeconstructed(Building b) {
		if(quests.Count == 0) {
			return;
		}
		if(quests[0].id == 3 && b.type == Building.Type.premadehouse) {
			quests.RemoveAt(0);
		}
	}

}
