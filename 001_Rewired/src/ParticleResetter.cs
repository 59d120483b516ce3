/*
 * Restarts the particle system whenever the object is enabled, then returns the object to the pool
 * once the system's duration has passed in scaled time.
 */
using UnityEngine;

public class ParticleResetter : MonoBehaviour {
	public ParticleSystem activeSystem;
	float maxLifeTime;

	float currentLifeTime;

	void OnEnable () {
		maxLifeTime = activeSystem.main.duration;
		currentLifeTime = 0;
		activeSystem.Clear();
		activeSystem.Play();
	}

	void Update () {
		currentLifeTime += Time.deltaTime;
		
		if(currentLifeTime >= maxLifeTime)
			IxnenexPoolManager.Return(gameObject);
	}
}
