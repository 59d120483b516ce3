/*
 * Marks a waypoint and holds a callback that takes the object that reached it.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

	
	public delegate void OnReached(GameObject whoReached);

	public OnReached reachWaypointCallback;
}
