/*
 * Emits a few particles each time a Human reaches the assigned waypoint.
 */
using System;
using UnityEngine;

public class ParticleDropper : MonoBehaviour {
	public Waypoint activeWaypoint;
	public ParticleSystem particleSystem;
	
	void Start()
	{
		// Replaces any callback already assigned to the waypoint.
		activeWaypoint.reachWaypointCallback = EmitParticles;
	}

	void Update()
	{
	}

	public void EmitParticles(GameObject humanObject)
	{
		Human h = humanObject.GetComponent<Human>();
		if(h != null)
		{
			// The integer Range excludes its upper bound, so 2 to 4 particles are emitted.
			int randomEmitCount = UnityEngine.Random.Range(2, 5);
			ParticleSystem.EmitParams singleEmit = new ParticleSystem.EmitParams();
			
			for (int i = 0; i < randomEmitCount; i++)
			{
				// The X speed is the negative of the human's X scale times 0 to 14, so particles
				// fly opposite the human's scale sign.
				singleEmit.velocity = new Vector3 (-h.transform.localScale.x * UnityEngine.Random.Range(0, 15), 2);
				particleSystem.Emit(singleEmit, 1);
			}
		}
	}

}
