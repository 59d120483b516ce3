using System;
using UnityEngine;

/// <summary>
/// Script used to cache possible paths defined within. Cached paths are already parsed and ready to apply (new, inverted list from base path).
/// </summary>
public class WaypointPathHolder : MonoBehaviour
{
    [Serializable]
    public class WaypointPaths
    {
        public string name;
        public WaypointPath path;
    }
    public WaypointPath path;
    public WaypointPaths[] possiblePaths;

    private void Awake()
    {
        // Falls back to a WaypointPath on the same object.
        if(path == null)
        {
            path = GetComponent<WaypointPath>();
        }
    }

    /// <summary>
    /// An empty or unmatched name returns the default path. The first entry with a matching name
    /// wins.
    /// </summary>
    public WaypointPath GetPath(string pathName = "")
    {
        if(pathName == "")
        {
            return path;
        }
        else
        {
            foreach(WaypointPaths pn in possiblePaths)
            {
                if(pn.name == pathName)
                {
                    return pn.path;
                }
            }
        }

        return path;
    }
}
