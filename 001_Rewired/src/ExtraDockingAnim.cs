/*
 * Enabling starts the idle animation and extra objects; Update toggles the eye object on and off
 * at random.
 */
using UnityEngine;

public class ExtraDockingAnim : MonoBehaviour {
	public BasicAnimation idleAnimation;
	public GameObject[] extraObjects;
	public GameObject eye;

	public void OnEnable() {
		idleAnimation.enabled = true;
		foreach (var anim in extraObjects) {
			anim.SetActive(true);
		}
	}

	float eyeTime;

	// Update is called once per frame
	void Update() {
		eyeTime += Time.deltaTime;
		if (eye.activeInHierarchy) {
			if (eyeTime > 0.1f) {
				eyeTime = 0;
				eye.gameObject.SetActive(false);
			}
		} else {
			// The eye stays shown for about 0.1 s; once hidden for 3 s, each frame has a 2-in-10
			// chance to show it.
			if (eyeTime > 3f && Random.Range(0, 10) < 2) {
				eyeTime = 0;
				eye.gameObject.SetActive(true);
			}
		}
	}
}
