using UnityEngine;

public class CutsceneClouds : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		transform.Translate(-50f * Time.deltaTime, 0f, 0f);

		// Wraps from x -580 back to 650; y and z are reset to 0 as well.
		if (transform.position.x < -580) {
			transform.position = new Vector3(650f, 0f);
		}
	}
}
