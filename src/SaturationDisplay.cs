/*
 * Pushes the four saturation values from Statistics into their bars every frame; each bar animates
 * only when its value changes.
 */
using UnityEngine;

public class SaturationDisplay : MonoBehaviour {
	public Statistics stats;
	public Sliderbar heatsat;
	public Sliderbar watersat;
	public Sliderbar foodsat;
	public Sliderbar medicsat;
	
	void Update () {
		heatsat.SetValue(stats.heatsaturation);
		watersat.SetValue(stats.watersaturation);
		foodsat.SetValue(stats.foodsaturation);
		medicsat.SetValue(stats.medicsaturation);
	}
}
