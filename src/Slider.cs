/*
 * The marker slides over local x from -0.25 to 0.25, which maps to value 0 to 1; setMarker snaps a
 * world position onto that track.
 */
using UnityEngine;

public class Slider : MonoBehaviour {
	public Transform marker;
	public float value;

	public void setMarker(Vector3 position) {
		marker.position = position;
		Vector3 vec = marker.localPosition;
		value = Mathf.Clamp01((vec.x+0.25f)*2f);
		vec = new Vector3(value/2f-0.25f,0f,0f);
		marker.localPosition = vec;
	}

	public void setValue(float val) {
		value = Mathf.Clamp01(val);
		marker.localPosition = new Vector3(value/2f-0.25f,0f,0f);
	}
}
