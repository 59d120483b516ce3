using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves a marker around a circle of radius 48 as the week passes.
/// </summary>
public class WeekClockIndicator : MonoBehaviour
{
    public Image weekClockImage;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Starts at the top and runs clockwise, e.g. a quarter week gives angle 0, putting it at
        // (48, 0); rounding keeps it on whole pixels.
        weekClockImage.rectTransform.anchoredPosition = new Vector3(Mathf.Round(48f * Mathf.Cos((90 - (360 * Profile.getInstance().activeSession.timer.WeekPercentageComplete())) * Mathf.Deg2Rad)),
           Mathf.Round(48f * Mathf.Sin((90 - (360 * Profile.getInstance().activeSession.timer.WeekPercentageComplete())) * Mathf.Deg2Rad)), 0);
    }
}
