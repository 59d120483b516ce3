/*
 * Animates an integer shown in a TMP text from the displayed value to a target over fillTime
 * seconds, with SmoothStep easing. SetValue and AddValue start a run by resetting the lastTime
 * countdown. Update counts it down, rewrites the text each frame and fires OnDone once when it
 * reaches zero. SetValueNow jumps to a value at once without animating.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class AnimatedTextIncrease : MonoBehaviour
{
    public string prefix = "";
    public string suffix = "";

    int currentVal, initialVal, finalVal;

    public float fillTime = 0.25f;
    public bool unscaledTime;

    public UnityEvent OnDone = new UnityEvent();

    public TMP_Text text;

    float lastTime = 0;

    public void SetPrefix(string _prefix, bool _unscaledTime) {
        this.prefix = _prefix;
        this.unscaledTime = _unscaledTime;
    }

    public bool Updating => this.lastTime > 0;

    void Update()
    {
        if(lastTime > 0) {
            if(unscaledTime) {
                lastTime -= Time.unscaledDeltaTime;
            }else{
                lastTime -= Time.deltaTime;
            }
            if(lastTime <= 0) {
                currentVal = finalVal;
                OnDone.Invoke();
            }else{
                // lastTime/fillTime falls from 1 to 0, so SmoothStep(finalVal, initialVal, t)
                // starts at initialVal and ends at finalVal. For example, going from 0 to 100 with
                // half the time left gives 50. The int cast truncates toward zero.
                currentVal = (int)Mathf.SmoothStep(finalVal, initialVal, lastTime/fillTime);
            }
            RefreshText();
        }
    }

    void RefreshText()
    {
        text.text = $"{prefix}{currentVal}{suffix}";
    }

    public void SetValueNow(int val)
    {
        currentVal = val;
        finalVal = val;
        initialVal = val;
        RefreshText();        
    }

    public void SetValue(int val) {
        initialVal = currentVal;
        finalVal = val;
        lastTime = fillTime;
    }

    /// <summary>
    /// finalVal accumulates, so two AddValue calls before the run ends add up, and the new run
    /// eases from whatever value is shown now.
    /// </summary>
    public void AddValue(int val) {
        lastTime = fillTime;
        finalVal += val;
        initialVal = currentVal;
    }
}
