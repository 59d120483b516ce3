using UnityEngine;

public class WisemenTurtleDisplay : MonoBehaviour {
	private float t;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		t += Time.deltaTime;
		// The speed follows sin(t), so the object bobs around its start point with amplitude 2.
		transform.position += new Vector3(0,2.0f*Mathf.Sin(t) * Time.deltaTime,0);
	}
}
