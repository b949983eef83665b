/*
 * Recomputes the resource forecast texts every frame from Statistics counts and the TimeManager
 * worktime, keeping nothing between frames.
 */
using UnityEngine;

public class ResourceWindow : MonoBehaviour {
	public Statistics stats;
	public TimeManager time;
	public TextMesh logsBurned;
	public TextMesh woodCollected;
	public TextMesh logsChopped;
	public TextMesh livingSpace;
	public TextMesh heat;
	public TextMesh freezingCount;
	public TextMesh waterRequired;
	public TextMesh snowCollected;
	public TextMesh waterBoiled;
	public TextMesh foodRequired;
	public TextMesh foodCollected;
	public TextMesh foodCooked;
	public TextMesh temperature;
	public TextMesh sickPeople;
	public TextMesh medicalTreatment;

	void Update() {
		// Housing burns 3 logs per tent, 2 per wooden house and 1 per stone house, times
		// coldness+1, plus 3 per boiler and 4 per cooking house. For example, 2 tents and 1 wooden
		// house at coldness 1, with no boilers or cooking houses, cost (6+2)*2 = 16.
		int cost = (stats.tents*3 + stats.woodenhouses*2 + stats.stonehouses)*(stats.coldness+1) + stats.boilers*3 + stats.cookinghouses*4;
		logsBurned.text = cost + " logs burn each day";
		woodCollected.text = (stats.lumberjacks*time.worktime) + " wood is collected";
		int logs = stats.woodcutters * 4*time.worktime;
		logsChopped.text = logs + " logs can be cut out of " + (stats.woodcutters*time.worktime) + " wood";
		// Capacity counts 7 per tent, 5 per wooden or discovered house and 3 per stone house.
		int spaceCount = stats.tents*7 + stats.woodenhouses*5 + stats.discoveredHouses*5 + stats.stonehouses*3;
		int space = spaceCount;
		// When stored logs cannot cover the daily cost, warm space shrinks in proportion to logs
		// held over cost.
		if(stats.logs < cost && cost > 0) {
			// E.g. space 20, logs 8 and cost 16 give 20*8/16 = 10; the cost > 0 check keeps this
			// from dividing by zero.
			space = (space*stats.logs)/cost;
		}
		// This is the whole population, which also sets the water and food demand.
		int workforce = stats.children+stats.women+stats.men+stats.seniors;
		int freezing = Mathf.Max(0, workforce-space);
		livingSpace.text = spaceCount + " people can live in houses";
		heat.text = space + " can live in a warm home";
		freezingCount.text = freezing + " people freeze";
		waterRequired.text = workforce + " water is required";
		snowCollected.text = (stats.snowcollectors*24) + " snow is collected";
		waterBoiled.text = (stats.boilers*4*time.worktime) + " water can be boiled out of " + (stats.boilers*4*time.worktime) + " snow";
		foodRequired.text = workforce + " cooked food is required";
		foodCollected.text = ((stats.trappers*2+stats.greenhouses*4)*time.worktime) + " raw food is collected";
		foodCooked.text = (stats.cookinghouses*4*time.worktime) + " food can be cooked out of " + (stats.cookinghouses*4*time.worktime) + " raw food";
		temperature.text = "temperature: " + (stats.coldness+1) + " temperature decrements";
		// Integer division runs in steps, e.g. 30 people at coldness 1 give 60/3/5 = 4.
		sickPeople.text = (workforce*(stats.coldness+1)/3/5) + " people might be sick";
		medicalTreatment.text = (stats.doctors*8) + " small issues, " + (stats.medicalcenters*16) + " heavy issues can be medically treated";
	}
}
