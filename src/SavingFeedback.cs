/*
 * Shows the file name with a saved or failed message on the following lines.
 */
using UnityEngine;

public class SavingFeedback : MonoBehaviour {
	public TextMesh text;

	public void SetMsg(string filename, bool success) {
		if(success) {
			text.text = filename+"\nhas been saved.";
		}
		else {
			text.text = filename+"\ncould not be saved\ntry a different name";
		}
	}
}
