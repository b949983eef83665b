using UnityEngine;

public class CameraMovement : MonoBehaviour {
	/// <summary>
	/// Both the seconds left and the jitter's reach: a shake starts at amount and falls to 0 in
	/// amount seconds.
	/// </summary>
	private static float shake;
	private Vector3 restPosition;

	void Start() {
		restPosition = transform.position;
	}

	void Update() {
		if(shake > 0f) {
			shake = Mathf.Max(0f, shake-Time.deltaTime);
			transform.position = restPosition + new Vector3(Random.Range(-shake,shake), 0f, Random.Range(-shake,shake));
		}
	}

	public static void ShakeScreen(float amount) {
		shake = amount;
	}
}
