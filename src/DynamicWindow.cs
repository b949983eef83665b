/*
 * Shows a tooltip with a title and a description. The second Set builds the description from six
 * cost figures, one line for each nonzero figure. When followCursor is set, Update moves the
 * window to the mouse.
 */
using UnityEngine;

public class DynamicWindow : MonoBehaviour {
	public TextMesh title;
	public TextMesh description;
	public bool followCursor;

	private static readonly string[] materials = {"workforce", "textile", "wood", "stone", "glass", "tools"};

	void Update() {
		if(followCursor) {
			transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward);
		}
	}

	public void Set(string title, string text) {
		this.title.text = title;
		description.text = text;
	}

	public void Set(string title, int workforce, int textile, int wood, int stone, int glass, int tools) {
		int[] amounts = {workforce, textile, wood, stone, glass, tools};
		string text = "";
		for(int i=0; i<amounts.Length; i++) {
			if(amounts[i] != 0) {
				// For example, costs (0, 2, 3, 0, 0, 0) give "2 textile", a newline, then "3
				// wood".
				text += (text == "" ? "" : "\n") + amounts[i] + " " + materials[i];
			}
		}
		Set(title, text);
	}
}
