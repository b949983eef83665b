/*
 * Animates a bar toward a target fraction over one second. The bar's scale is twice the fraction,
 * and delta covers the gap between the shown and target lengths.
 */
using UnityEngine;

public class Sliderbar : MonoBehaviour {

	public GameObject bar;
	public GameObject delta;
	private float pos = 1f;
	private float goal = 1f;
	private float timer = 1f;

	void Update() {
		if(timer > 0f) {
			timer -= Time.deltaTime;
			float val = (goal-(goal-pos)*timer)*2f;
			float min = Mathf.Min(goal*2f,val);
			float max = Mathf.Max(goal*2f,val);
			delta.transform.localScale = new Vector3(max-min,1f,1f);
			delta.transform.localPosition = new Vector3(min,0f,0f);
			bar.transform.localScale = new Vector3(min,1f,1f);
			if(timer <= 0f) {
				timer = 0f;
				pos = goal;
				delta.transform.localScale = new Vector3(0f,1f,1f);
				bar.transform.localScale = new Vector3(goal*2f,1f,1f);
			}
		}
	}

	public void SetValue(float val) {
		// Only restarts the animation when the clamped target actually changes, from the value shown.
		if(goal != Mathf.Clamp01(val)) {
			// pos becomes the fraction currently shown, so a change mid-animation continues from
			// there.
			pos = goal-(goal-pos)*timer;
			goal = Mathf.Clamp01(val);
			timer = 1f;
		}
	}
}
