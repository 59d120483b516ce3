/*
 * Moves this GameObject along a route of Waypoint objects, one leg per waypoint, easing its speed
 * down as it nears each waypoint and back up afterwards. Init supplies the route, the top speed
 * and an end callback. Update then steers toward the current waypoint, fires that waypoint's
 * reachWaypointCallback when it gets within 2 units, and moves on to the next. HoldUp can freeze
 * movement for a set time, with BasicAnimation disabled until it runs out. Once the route is used
 * up, the end callback runs on every Update; if there is none, the object goes to
 * IxnenexPoolManager.Return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class WaypointFollower : MonoBehaviour
{
    private List<Waypoint> currentPathWaypoints = null;
    private int wayIndex;
    private float maxspeed;
    public float baseSpeed;
    private float speed;
    private bool wasVisible;
    private float distToNext;
    public delegate void OnLastWaypointCallback(GameObject wayfinder);
    private OnLastWaypointCallback lastWptCallback;

    private float holdupTime;
    private OnLastWaypointCallback holdupCallback;

    public void Awake()
    {
        // Init replaces this value, so baseSpeed only matters if Init is never called.
        maxspeed = baseSpeed;
    }

    public void Init(WaypointPath _path, float _speed, OnLastWaypointCallback _wptCallback)
    {
        Init(_path.pathWaypoints, _speed, _wptCallback);
    }
    public void Init(List<Waypoint> waypoints, float _speed, OnLastWaypointCallback _wptCallback)
    {
        // The follower works on its own copy, so later changes to the caller's list, such as a
        // cached reversed path, don't change the route in progress.
        currentPathWaypoints = new List<Waypoint>(waypoints);
        wayIndex = 0;

        // With zero waypoints, distToNext keeps its old value and the next Update goes straight to
        // the end-of-route branch.
        if (wayIndex < currentPathWaypoints.Count)
        {
            // The length of the leg is measured when the leg starts, so the slowdown below can
            // begin in its last tenth.
            distToNext = Vector3.Distance(gameObject.transform.position, currentPathWaypoints[0].transform.position);
        }

        maxspeed = _speed;
        speed = maxspeed;
        lastWptCallback = _wptCallback;
        wasVisible = false;
    }

    private void OnBecameVisible()
    {
        wasVisible = true;
    }

    private void OnBecameInvisible()
    {
        if (wasVisible)
        {
            if (this.isActiveAndEnabled)
            {
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentPathWaypoints != null)
        {
            if (speed < maxspeed)
            {
                // Full speed comes back from zero in two seconds: with maxspeed 10, speed rises by
                // 5 per second.
                speed += (maxspeed / 2f) * Time.deltaTime;

                if (speed > maxspeed)
                    speed = maxspeed;
            }

            // A hold-up takes priority over movement, and forcing speed to 0 means the
            // acceleration above starts again from zero afterwards.
            if (holdupTime > 0)
            {
                holdupTime -= Time.deltaTime;
                speed = 0f; // "Hold-up" implies this object is not moving. Hard stop.

                if (holdupTime <= 0f)
                {
                    if (GetComponent<BasicAnimation>() != null)
                    {
                        GetComponent<BasicAnimation>().enabled = true;
                    }

                    // Without a callback, control falls out of the branch and movement resumes on
                    // the next frame.
                    if (holdupCallback != null)
                    {
                        holdupCallback(gameObject);
                        holdupCallback = null;
                        // Return; ends the function early. Side effect - the object does not move during the same frame of Holdup ending.
                        return;
                    }
                }
            }
            else if (wayIndex < currentPathWaypoints.Count)
            {
                // Slow down if we're about to reach the next waypoint.
                if (Vector3.Distance(gameObject.transform.position, currentPathWaypoints[wayIndex].transform.position) < (distToNext / 10) && speed > 1)
                {
                    // Inside the last tenth of a leg, speed drops by maxspeed per second but never
                    // below half. For a 100-unit leg at maxspeed 10, braking starts under 10 units
                    // away and levels off at 5.
                    speed -= maxspeed * Time.deltaTime;
                    if (speed < maxspeed / 2)
                        speed = maxspeed / 2;
                }

                gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, currentPathWaypoints[wayIndex].transform.position, speed * Time.deltaTime);

                // MoveTowards never passes the target, and the 2-unit radius counts the waypoint
                // as reached without an exact hit.
                if (Vector3.Distance(gameObject.transform.position, currentPathWaypoints[wayIndex].transform.position) < 2.0f)
                {
                    if (currentPathWaypoints[wayIndex].reachWaypointCallback != null)
                    {
                        currentPathWaypoints[wayIndex].reachWaypointCallback(gameObject);
                    }
                    wayIndex++;

                    if (wayIndex < currentPathWaypoints.Count)
                    {
                        // The next leg is measured from where the object actually is now.
                        distToNext = Vector3.Distance(gameObject.transform.position, currentPathWaypoints[wayIndex].transform.position);
                    }
                }
            }
            else
            {
                if (lastWptCallback != null)
                {
                    // The callback takes over ending the route, so pooling is skipped.
                    lastWptCallback(gameObject);
                    return;
                }

                IxnenexPoolManager.Return(gameObject);
            }
        }
    }

    /// <summary>
    /// Halts the object in question for a set amount of time.
    /// </summary>
    public void HoldUp(float _holdUpTime, OnLastWaypointCallback _holdupCallback = null)
    {
        // A second call replaces both the remaining time and any pending callback; it doesn't add
        // to them.
        holdupCallback = _holdupCallback;
        holdupTime = _holdUpTime;
        if(GetComponent<BasicAnimation>() != null)
        {
            GetComponent<BasicAnimation>().enabled = false;
        }
    }
}
