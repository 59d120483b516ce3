/*
 * Keeps an ordered list of Waypoint components as a route. In the editor it draws the route as
 * lines between consecutive waypoints, with a wire sphere of radius 10 at each one. AddWaypoint
 * appends a new child waypoint made from the prefab, and getFlippedWaypoints caches a reversed
 * copy so the route can be followed backwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// I had dreams of this being a scriptable object, but I don't want
//    to have to deal with it myself, so this is our routeplanner for now.
public class WaypointPath : MonoBehaviour
{
    public GameObject waypointPrefab;
    public List<Waypoint> pathWaypoints = new List<Waypoint>();
    public Color rayColor = Color.white;

    public List<Waypoint> flippedWaypoints;

    void OnDrawGizmos()
    {
        Gizmos.color = rayColor;

        for(int index = 0; index < pathWaypoints.Count; index++)
        {
            if(index > 0)
            {
                Gizmos.DrawLine(pathWaypoints[index-1].transform.position, pathWaypoints[index].transform.position);
            }

            Gizmos.DrawWireSphere(pathWaypoints[index].transform.position, 10f);
        }
    }

    public void AddWaypoint()
    {
        GameObject newWayPointObj = Instantiate(waypointPrefab, transform.position, Quaternion.identity);
        
        if(pathWaypoints.Count > 0)
        {
            // The new waypoint starts on top of the last one, or at the path's own position when
            // the list is empty.
            newWayPointObj.transform.position = pathWaypoints[pathWaypoints.Count - 1].transform.position;
        }

        newWayPointObj.transform.SetParent(this.transform);
        pathWaypoints.Add(newWayPointObj.GetComponent<Waypoint>());
    }

    public List<Waypoint> getFlippedWaypoints()
    {
        // The reversed list is built once and reused while it stays non-empty. Waypoints added
        // later won't appear in it, and an empty path rebuilds it on every call.
        if (flippedWaypoints == null || flippedWaypoints.Count == 0)
        {
            Debug.Log("Path waypoints count? " + pathWaypoints.Count);
            flippedWaypoints = new List<Waypoint>(pathWaypoints);
            Debug.Log("Flipped waypoints count? " + flippedWaypoints.Count);
            // Only the copy is reversed, so pathWaypoints keeps its order.
            flippedWaypoints.Reverse();
            Debug.Log("Flipped waypoints reversed count? " + flippedWaypoints.Count);
        }

        // This returns the cached list itself; WaypointFollower.Init copies it, so followers don't
        // reorder it.
        return flippedWaypoints;
    }
}
