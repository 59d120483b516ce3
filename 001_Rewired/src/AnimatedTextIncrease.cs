/*
 * Animates a TextMeshPro number from its shown value to a target over fillTime seconds, in scaled
 * or unscaled time. AddValue adds to the target and starts a countdown that Update drains each
 * frame, easing the shown value along the way. SetValue jumps straight to a value and can store a
 * callback, which Update fires once when the next countdown reaches zero.
 */
using UnityEngine;
using TMPro;

public class AnimatedTextIncrease : MonoBehaviour
{
    public delegate void OnDoneCallback();

    private int currentVal;
    private int initialVal;
    private int finalVal;
    /// <summary>
    /// When not empty, this is used as a format string with the value as {0}, so it should contain
    /// that placeholder.
    /// </summary>
    private string prefix = "";
    public float fillTime = 0.25f;
    public bool unscaledTime;
    public TextMeshProUGUI text;
    private float lastTime;
    private OnDoneCallback cb;

    public void SetPrefix(string _prefix, bool _unscaledTime)
    {
        prefix = _prefix;
        unscaledTime = _unscaledTime;
    }
    void Update()
    {
        if (lastTime > 0.0f)
        {
            if (unscaledTime)
            {
                lastTime -= Time.unscaledDeltaTime;
            }
            else
            {
                lastTime -= Time.deltaTime;
            }
            if (lastTime <= 0.0f)
            {
                currentVal = finalVal;
                RefreshText();
                // Finished
                if (cb != null)
                {
                    cb();
                    cb = null;
                }
            } else
            {
                // The ratio falls from 1 to 0, so the value moves from initialVal to finalVal, and
                // the int cast truncates. For example, initial 10, final 20, fillTime 0.25 and
                // lastTime 0.125 give a ratio of 0.5 and show 15.
                currentVal = (int)Mathf.SmoothStep(finalVal, initialVal, lastTime / fillTime);
                RefreshText();
            }


        }
    }
    void RefreshText()
    {
        if (prefix == "")
        {
            text.text = currentVal.ToString();
        } else
        {
            text.text = string.Format(prefix, currentVal);
        }
    }

    public void SetValue(int val)
    {
        currentVal = val;
        finalVal = val;
        initialVal = val;
        RefreshText();
    }

    public void SetValue(int val, OnDoneCallback onDoneCb)
    {
        SetValue(val);
        this.cb = onDoneCb;
    }

    public void AddValue(int val)
    {
        // finalVal accumulates across calls. Restarting from the value currently shown keeps the
        // number from jumping back when a new add arrives mid-animation.
        lastTime = fillTime;
        finalVal += val;
        initialVal = currentVal;
    }
}
