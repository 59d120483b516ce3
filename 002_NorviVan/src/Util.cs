/*
 * Runs an action later on a MonoBehaviour's coroutine: on the next frame, after scaled seconds or
 * after real seconds. All three go through one coroutine that yields its wait object and then
 * calls the action. The class also picks a random list element or a float within a RangeFloat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorviVan;

/// <summary>
/// Delayed calls run as coroutines of their owner, and random picks.
/// </summary>
public static class Util
{
    public static void RunNext(MonoBehaviour owner, Action a)
    {
        owner.StartCoroutine(RunAfterWait(null, a));
    }

    public static Coroutine RunAfter(MonoBehaviour owner, float seconds, Action a)
    {
        return owner.StartCoroutine(RunAfterWait(new WaitForSeconds(seconds), a));
    }

    public static void RunAfterRealtime(MonoBehaviour owner, float seconds, Action a)
    {
        owner.StartCoroutine(RunAfterWait(new WaitForSecondsRealtime(seconds), a));
    }

    private static IEnumerator RunAfterWait(object wait, Action a)
    {
        // Yielding null resumes on the next frame. WaitForSeconds follows Time.timeScale, while
        // WaitForSecondsRealtime does not.
        yield return wait;
        a();
    }

    /// <summary>
    /// default (null) for an empty list.
    /// </summary>
    public static T RandomElement<T>(this IList<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        // The int overload of Range excludes its max, so the index stays below Count.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static float RandomRange(RangeFloat r)
    {
        return UnityEngine.Random.Range(r.left, r.right);
    }
}
