/*
 * Builds a waypoint route across an ordered list of path holders, from one holder's object to
 * another's, and can double back to the start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipathConnector : MonoBehaviour {
    [HideInInspector]
    public List<WaypointPathHolder> connectedPaths;

    void Start() {

    }

    void Update() {

    }

    public List<Waypoint> GetPathTo(GameObject from, GameObject to, bool isReturnPath, string pathName = "") {
        int fromIndex = -1;
        int toIndex = -1;
        for(int i=0;i<connectedPaths.Count;i++){
            if(connectedPaths[i].gameObject == from){
                fromIndex = i;
            }
            
            if(connectedPaths[i].gameObject == to){
                toIndex = i;
            }
        }
        Debug.Log("Getting path... FROM:"+fromIndex+" TO:"+toIndex);
        List<Waypoint> retVal = null;

        // Returns null when either object is not in the list. When an object appears more than
        // once, the last match is used.
        if(fromIndex != -1 && toIndex != -1){
            retVal = new List<Waypoint>();
            int direction = 1;
            if(fromIndex > toIndex){
                direction = -1;
            }

            // Walks the holders inclusively in either direction and reverses each holder's
            // waypoints when walking backward. Going from 2 to 0 visits holders 2, 1 and 0.
            for(int i = fromIndex;i != toIndex + direction;i+=direction){
                WaypointPath wp = connectedPaths[i].GetPath(pathName);
                if(direction == -1){
                    for(int j= wp.pathWaypoints.Count-1; j>=0; j--){
                        retVal.Add(wp.pathWaypoints[j]);
                    }
                } else {
                    for(int j=0;j < wp.pathWaypoints.Count; j++){
                        retVal.Add(wp.pathWaypoints[j]);
                    }
                }
            }

            if(isReturnPath){
                //iterate in reverse, adding all up to last ones, including 0
                for(int i=retVal.Count-2;i >= 0;i--){
                    retVal.Add(retVal[i]);
                }
            }
        }
        

        return retVal;

    }

}
