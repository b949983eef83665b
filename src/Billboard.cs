/*
 * Rotates the object every frame so that it faces the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{

	void Update ()
	{
		transform.rotation = Quaternion.LookRotation (Vector3.up, Camera.main.transform.position - transform.position) * Quaternion.Euler (90, 0, 0);
	}
}
