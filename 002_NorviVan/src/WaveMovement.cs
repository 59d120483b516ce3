/*
 * Each frame sets local position to a sine offset per axis. range is the amplitude and rate is the
 * period in seconds; rate.x of 2 gives one full swing every 2 s. It overwrites localPosition, so
 * the swing centers on the parent's origin.
 */
using UnityEngine;

public class WaveMovement : MonoBehaviour
{
    public Vector2 range = new Vector2(0, 0);
    public Vector2 rate = new Vector2(1f, 1f);

    void Update()
    {
        var time = Time.time;
        var result = new Vector2(Mathf.Sin(time / rate.x * 2 * Mathf.PI), Mathf.Sin(time / rate.y * 2 * Mathf.PI));
        result.Scale(range);
        this.transform.localPosition = result;
    }
}
