/*
 * Hands out the crates in the crates array one at a time, from last to first, to each object that
 * reaches the active waypoint, placing the crate 4 units left of it, parenting it there and
 * drawing it just behind.
 */
using UnityEngine;

public class CrateIsland : MonoBehaviour {
	public GameObject[] crates;
  private int crateIdx = 0;

  public Waypoint activeWaypoint;

	// Use this for initialization
	void Start () {
    activeWaypoint.reachWaypointCallback = RequestCrate;
		// Counts down from the last index; once it drops below zero every crate is gone and later
		// requests do nothing.
		crateIdx = crates.Length - 1;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void RequestCrate(GameObject human)
	{
		if (crateIdx >= 0)
		{
			crates[crateIdx].transform.position = human.transform.position - new Vector3(4, 0);
      crates[crateIdx].transform.parent = human.transform;
      crates[crateIdx].GetComponent<SpriteRenderer>().sortingOrder = human.GetComponent<SpriteRenderer>().sortingOrder - 1;
      crateIdx--;
		}
	}
}
