/*
 * Animates a bar's x scale and a number label from the last shown value toward a new target over
 * one second. The bar is scaled against a reference value that can be changed on its own.
 */
using UnityEngine;

public class AnimatedBarDisplay : MonoBehaviour
{

	public Transform bar;
	public TextMesh number;

	float from, to;
	float interpolation;
	float timer;
	public int reference = 1;


	// Use this for initialization
	void Start ()
	{
		from = 0;
		to = 0;
		timer = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Once timer reaches 1 the display stays still until SetValue resets it. For example,
		// going from 2 to 6 at timer 0.25 shows 2*0.75 + 6*0.25 = 3.
		if (timer < 1) {
			timer += Time.deltaTime;
			if (timer < 1)
				interpolation = from * (1 - timer) + to * timer;
			else
				interpolation = to;

			// With a reference of zero the bar shows only empty or full, which avoids dividing by
			// zero.
			if (reference != 0)
				bar.localScale = new Vector3 (Mathf.Clamp01 (interpolation / reference), 1, 1);
			else {
				if (interpolation == 0)
					bar.localScale = new Vector3 (0, 1, 1);
				else
					bar.localScale = new Vector3 (1, 1, 1);
			}

			number.text = "" + (int)interpolation;

		}
	}

	public void Set (int val, int refer)
	{
		SetValue (val);
		SetReference (refer);
	}
	public void SetValue (int val)
	{
		if (to != val) {
			// Starting from the value currently shown keeps the motion continuous when a new
			// target arrives mid-animation.
			from = interpolation;
			to = val;
			timer = 0;
		}
	}

	public void SetReference (int refer)
	{
		reference = refer;
		if (reference != 0) {
			bar.localScale = new Vector3 (Mathf.Clamp01 (interpolation / reference), 1, 1);
		} else {
			if (interpolation == 0)
				bar.localScale = new Vector3 (0, 1, 1);
			else
				bar.localScale = new Vector3 (1, 1, 1);
		}
	}

}
