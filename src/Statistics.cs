/*
 * Keeps the village's counts and stocks and advances them one day at a time. Buildings change the
 * counts through Activate and Deactivate; Build pays their costs, and Deconstruct returns all but
 * the workforce, using the normal or doubled figures by difficulty. ProcessDay turns counts and
 * worktime into production, consumption, saturation shares and deaths, then raises coldness. Save
 * and Load write and read every field except gameOverScreen in one fixed order.
 */
using UnityEngine;

/// <summary>
/// The village's figures: active buildings by type, people, workforce and stocks. Every stock is
/// kept within 0 to capacity.
/// </summary>
public class Statistics : MonoBehaviour {
	/// <summary>
	/// These are counts of active buildings by type, changed through Count.
	/// </summary>
	public int tents, woodenhouses, stonehouses, discoveredHouses;
	public int lumberjacks, woodcutters, sawmills, snowcollectors, trappers, greenhouses;
	public int boilers, cookinghouses, doctors, medicalcenters;

	public int children, women, men, seniors;
	public int workforce;
	/// <summary>
	/// 3 means the realistic building costs.
	/// </summary>
	public int difficulty;
	/// <summary>
	/// This is the upper bound used by Clamp: 64 after Setup, plus 16 for each active depot.
	/// </summary>
	public int capacity;
	/// <summary>
	/// Starts at 0 and rises by one after each ProcessDay; it multiplies the heating cost and the
	/// sickness.
	/// </summary>
	public int coldness;

	public int logs, snow, wood, textile, stone, glass, tools, water, rawfood, food;

	public float heatsaturation, watersaturation, foodsaturation, medicsaturation;

	public GameObject gameOverScreen;

	/// <summary>
	/// The building's workforce, textile, wood, stone, glass and tools, in that order.
	/// </summary>
	private int[] Costs(Building b) {
		// For example, a Tent costs 2 workforce, 3 textile and 1 wood normally, and 4, 6 and 2 at
		// this difficulty.
		if(difficulty == 3) {
			return new int[] {b.realisticWorkforce, b.realisticTextile, b.realisticWood, b.realisticStone, b.realisticGlass, b.realisticTools};
		}
		return new int[] {b.requiredWorkforce, b.textileCost, b.woodCost, b.stoneCost, b.glassCost, b.toolsCost};
	}

	public bool CanBuild(Building b) {
		int[] c = Costs(b);
		return workforce >= c[0] && textile >= c[1] && wood >= c[2] && stone >= c[3] && glass >= c[4] && tools >= c[5];
	}

	public void Build(Building b) {
		int[] c = Costs(b);
		// Call this after CanBuild returns true; the subtraction here does not clamp.
		workforce -= c[0];
		textile -= c[1];
		wood -= c[2];
		stone -= c[3];
		glass -= c[4];
		tools -= c[5];
	}

	public void Deconstruct(Building b) {
		// Workforce is not returned, and each material is clamped, so any excess is lost; for
		// example, 60 wood plus 6 at capacity 64 gives 64.
		int[] c = Costs(b);
		textile = Clamp(textile + c[1]);
		wood = Clamp(wood + c[2]);
		stone = Clamp(stone + c[3]);
		glass = Clamp(glass + c[4]);
		tools = Clamp(tools + c[5]);
	}

	public void Activate(Building b) {
		Count(b, 1);
	}

	public void Deactivate(Building b) {
		Count(b, -1);
	}

	private void Count(Building b, int n) {
		switch(b.type) {
			case Building.Type.tent: tents += n; break;
			case Building.Type.woodhouse: woodenhouses += n; break;
			case Building.Type.stonehouse: stonehouses += n; break;
			case Building.Type.premadehouse: discoveredHouses += n; break;
			case Building.Type.lumberjack: lumberjacks += n; break;
			case Building.Type.woodcutter: woodcutters += n; break;
			case Building.Type.sawmill: sawmills += n; break;
			case Building.Type.snowcollector: snowcollectors += n; break;
			case Building.Type.trapper: trappers += n; break;
			case Building.Type.greenhouse: greenhouses += n; break;
			case Building.Type.boiler: boilers += n; break;
			case Building.Type.cookinghouse: cookinghouses += n; break;
			case Building.Type.doctor: doctors += n; break;
			case Building.Type.medicalcenter: medicalcenters += n; break;
			// A depot changes capacity, not a count; types with no case here change nothing.
			case Building.Type.depot: capacity += 16*n; break;
		}
	}

	public void TakeResourcesFromDiscovery() {
		children++;
		women++;
		men++;
		seniors++;
		workforce += 2;
		discoveredHouses++;
	}

	public void CloseLargeWindows() {
		// FindObjectsOfType returns only active objects, so this reaches only the windows that are
		// open.
		foreach(LargeWindow lw in FindObjectsOfType<LargeWindow>()) {
			lw.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs the day that ResourceWindow estimates. Its figures come from the start of the day; the
	/// steps then apply in order, each taking no more than is held.
	/// </summary>
	public void ProcessDay(int worktime) {
		// For example, with 2 tents, coldness 1 and 1 boiler, cost is 6*2 + 3 = 15 logs and warm
		// is 14; with 9 logs, warm becomes 14*9/15 = 8.
		int people = children+women+men+seniors;
		int cost = (tents*3 + woodenhouses*2 + stonehouses)*(coldness+1) + boilers*3 + cookinghouses*4;
		int warm = tents*7 + woodenhouses*5 + discoveredHouses*5 + stonehouses*3;
		if(logs < cost && cost > 0) {
			warm = (warm*logs)/cost;
		}
		// Integer steps: 20 people at coldness 1 give 40/3 = 13, then 13/5 = 2 sick.
		int sick = people*(coldness+1)/3/5;
		int treatable = doctors*8 + medicalcenters*16;

		// Logs cut today can pay today's heating cost, but warm was already scaled by the logs
		// held at the start of the day.
		wood = Clamp(wood + lumberjacks*worktime);
		int cut = Mathf.Min(woodcutters*worktime, wood);
		wood -= cut;
		logs = Clamp(logs + cut*4);
		logs = Clamp(logs - cost);
		// Snow collectors add 24 each, whatever the worktime.
		snow = Clamp(snow + snowcollectors*24);
		// Each boiler melts up to 4 snow for each unit of worktime, one snow to one water.
		int melted = Mathf.Min(boilers*4*worktime, snow);
		snow -= melted;
		water = Clamp(water + melted);
		rawfood = Clamp(rawfood + (trappers*2+greenhouses*4)*worktime);
		int cooked = Mathf.Min(cookinghouses*4*worktime, rawfood);
		rawfood -= cooked;
		food = Clamp(food + cooked);
		// Each person drinks one water and eats one food, as far as the stocks reach.
		int drunk = Mathf.Min(people, water);
		water -= drunk;
		int eaten = Mathf.Min(people, food);
		food -= eaten;

		heatsaturation = Share(warm, people);
		watersaturation = Share(drunk, people);
		foodsaturation = Share(eaten, people);
		medicsaturation = Share(treatable, sick);

		// Only the heat shortfall kills here, taking seniors first, then children, women and men;
		// for example, 10 people with 8 warm lose 2 seniors.
		int dead = Mathf.Max(0, people-warm);
		dead = Die(ref seniors, dead);
		dead = Die(ref children, dead);
		dead = Die(ref women, dead);
		Die(ref men, dead);
		// The game ends only when the village had people at the start of the day and has none now.
		if(people > 0 && children+women+men+seniors == 0) {
			gameOverScreen.SetActive(true);
		}
		// Raised at the end, so tomorrow's heating cost and sickness both grow.
		coldness++;
	}

	private int Clamp(int stock) {
		return Mathf.Clamp(stock, 0, capacity);
	}

	/// <summary>
	/// 1 where nothing is needed, and never above 1.
	/// </summary>
	private float Share(int served, int needed) {
		// For example, 3 served of 4 needed gives 0.75.
		return needed == 0 ? 1f : Mathf.Min(1f, (float)served/needed);
	}

	/// <summary>
	/// Takes up to dead people from group and returns how many are still to die.
	/// </summary>
	private int Die(ref int group, int dead) {
		int n = Mathf.Min(group, dead);
		group -= n;
		return dead-n;
	}

	public void Setup() {
		// Resets every figure except difficulty, which NewGame sets afterwards.
		children = women = men = seniors = workforce = 0;
		tents = woodenhouses = stonehouses = discoveredHouses = 0;
		lumberjacks = woodcutters = sawmills = snowcollectors = trappers = greenhouses = 0;
		boilers = cookinghouses = doctors = medicalcenters = 0;
		capacity = 64;
		coldness = 0;
		wood = logs = 8;
		snow = textile = stone = glass = tools = water = rawfood = food = 0;
		heatsaturation = watersaturation = foodsaturation = medicsaturation = 1f;
		gameOverScreen.SetActive(false);
	}

	public void Save(System.IO.BinaryWriter w) {
		// The fields are written as 32 Int32 values then 4 Singles, 144 bytes in all; Load must
		// read them in exactly this order.
		w.Write(tents); w.Write(woodenhouses); w.Write(stonehouses); w.Write(discoveredHouses);
		w.Write(lumberjacks); w.Write(woodcutters); w.Write(sawmills); w.Write(snowcollectors); w.Write(trappers); w.Write(greenhouses);
		w.Write(boilers); w.Write(cookinghouses); w.Write(doctors); w.Write(medicalcenters);
		w.Write(children); w.Write(women); w.Write(men); w.Write(seniors);
		w.Write(workforce); w.Write(difficulty); w.Write(capacity); w.Write(coldness);
		w.Write(logs); w.Write(snow); w.Write(wood); w.Write(textile); w.Write(stone);
		w.Write(glass); w.Write(tools); w.Write(water); w.Write(rawfood); w.Write(food);
		w.Write(heatsaturation); w.Write(watersaturation); w.Write(foodsaturation); w.Write(medicsaturation);
	}

	public void Load(System.IO.BinaryReader r) {
		tents = r.ReadInt32(); woodenhouses = r.ReadInt32(); stonehouses = r.ReadInt32(); discoveredHouses = r.ReadInt32();
		lumberjacks = r.ReadInt32(); woodcutters = r.ReadInt32(); sawmills = r.ReadInt32(); snowcollectors = r.ReadInt32(); trappers = r.ReadInt32(); greenhouses = r.ReadInt32();
		boilers = r.ReadInt32(); cookinghouses = r.ReadInt32(); doctors = r.ReadInt32(); medicalcenters = r.ReadInt32();
		children = r.ReadInt32(); women = r.ReadInt32(); men = r.ReadInt32(); seniors = r.ReadInt32();
		workforce = r.ReadInt32(); difficulty = r.ReadInt32(); capacity = r.ReadInt32(); coldness = r.ReadInt32();
		logs = r.ReadInt32(); snow = r.ReadInt32(); wood = r.ReadInt32(); textile = r.ReadInt32(); stone = r.ReadInt32();
		glass = r.ReadInt32(); tools = r.ReadInt32(); water = r.ReadInt32(); rawfood = r.ReadInt32(); food = r.ReadInt32();
		heatsaturation = r.ReadSingle(); watersaturation = r.ReadSingle(); foodsaturation = r.ReadSingle(); medicsaturation = r.ReadSingle();
	}
}
