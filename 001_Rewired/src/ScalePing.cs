/*
 * Plays a brief scale pop: Ping enlarges the object to startingScale times its resting scale, and
 * Update eases it back over pingTime seconds.
 */
using UnityEngine;

//animation creator
public class ScalePing : MonoBehaviour 
{
    bool pinging;
    float pingTime, startingScale, t;
    Vector3 baseScale;
    private void Awake()
    {
        baseScale = transform.localScale;
    }
    public void Ping(float _pingTime = .25f, float _startingScale = 1.5f)
    {
        // Restoring first keeps a repeated Ping from capturing an already enlarged scale as the
        // new baseline.
        if (pinging) transform.localScale = baseScale;
        baseScale = transform.localScale;
        pinging = true;
        pingTime = _pingTime;
        t = 0;
        startingScale = _startingScale;
    }
    private void Update()
    {
        if (pinging)
        {
            // Scale is set before t advances, so the first frame shows the full startingScale;
            // with defaults it is 1.25x halfway through.
            transform.localScale = baseScale * Mathf.SmoothStep(startingScale, 1, t / pingTime);

            t += Time.deltaTime;
            if (t > pingTime)
            {
                pinging = false;
                transform.localScale = baseScale;
            }
        }
    }
}
