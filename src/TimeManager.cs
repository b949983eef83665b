/*
 * Advances the game clock an hour per SkipHour call, running building work each hour and, every
 * 24th hour, snowfall, stats.ProcessDay and the quest phases due. SkipHours and SkipDay repeat it.
 */
using UnityEngine;

/// <summary>
/// The clock: hours since the game began, worktime of them worked each day.
/// </summary>
public class TimeManager : MonoBehaviour {
	public BuildingWorld world;
	public Statistics stats;
	public QuestLog questlog;
	public int worktime = 8;
	public int hours;

	public void SkipHour() {
		hours++;
		stats.workforce = stats.women + stats.men;
		world.ProcessBuilding();
		if(hours % 24 == 0) {
			world.snowfall();
			stats.ProcessDay(worktime);
			// A count of 24 gives day 2, so only Phase2 runs; from 72 (day 4) on, all three phases
			// run at each day's end.
			int day = hours/24 + 1;
			if(day >= 2) {
				questlog.Phase2();
			}
			if(day >= 3) {
				questlog.Phase3();
			}
			if(day >= 4) {
				questlog.Phase4();
			}
		}
	}

	public void SkipHours() {
		for(int i=0; i<worktime; i++) {
			SkipHour();
		}
	}

	public void SkipDay() {
		do {
			SkipHour();
		} while(hours % 24 != 0);
	}

	public void Setup() {
		hours = 0;
	}

	public void Save(System.IO.BinaryWriter w) {
		w.Write(hours);
	}

	public void Load(System.IO.BinaryReader r) {
		hours = r.ReadInt32();
	}
}
