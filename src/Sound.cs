/*
 * Gives the AudioSource a random pitch and a volume scaled by the global sound setting, with each
 * range accepted in either order. The object stays at the camera while the sound plays and is
 * destroyed once it stops.
 */
using UnityEngine;

public class Sound : MonoBehaviour {

	[Range(0.3f,3f)]
	public float minPitch;
	
	[Range(0.3f,3f)]
	public float maxPitch;

	[Range(0f,2f)]
	public float minVolume;

	[Range(0f,2f)]
	public float maxVolume;

	void Start () {
		GetComponent<AudioSource>().volume = GlobalSettings.instance().sounds * Random.Range(Mathf.Min(minVolume,maxVolume),Mathf.Max(minVolume,maxVolume));
		GetComponent<AudioSource>().pitch = Random.Range(Mathf.Min(minPitch,maxPitch),Mathf.Max(minPitch,maxPitch));
		transform.position = Camera.main.transform.position;
	}
	
	void Update () {
		if(GetComponent<AudioSource>().isPlaying) {
			transform.position = Camera.main.transform.position;
		}
		else {
			Destroy(gameObject);
		}
	}
}
