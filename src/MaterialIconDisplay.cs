using UnityEngine;

/// <summary>
/// WorldCursor sets active on each frame the icon is hovered, after this Update has run.
/// </summary>
public class MaterialIconDisplay : MonoBehaviour {
	public bool active;
	public GameObject tooltip;

	void Update() {
		tooltip.SetActive(active);
		active = false;
	}
}
