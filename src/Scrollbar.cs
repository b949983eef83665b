/*
 * Keeps a handle inside the local rectangle spanned by min and max, taken in either order.
 */
using UnityEngine;

public class Scrollbar : MonoBehaviour {
	
	public Vector2 min;
	public Vector2 max;

	public void position(Vector3 position) {
		transform.position = position;
		transform.localPosition = new Vector3(
			Mathf.Clamp(transform.localPosition.x,Mathf.Min(min.x,max.x),Mathf.Max(min.x,max.x)),
			Mathf.Clamp(transform.localPosition.y,Mathf.Min(min.y,max.y),Mathf.Max(min.y,max.y)),
			0f);
	}

	/// <summary>
	/// Adds the fraction along each axis whose span is nonzero, so a one-axis bar yields 0 to 1.
	/// </summary>
	public float value() {
		float val = 0f;
		if(max.x-min.x != 0f) {
			val += (transform.localPosition.x-min.x)/(max.x-min.x);
		}
		if(max.y-min.y != 0f) {
			val += (transform.localPosition.y-min.y)/(max.y-min.y);
		}
		return val;
	}
}
