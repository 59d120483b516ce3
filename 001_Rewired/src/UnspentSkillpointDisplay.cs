/*
 * Badge showing the active captain's spare skill points, hidden by scaling to zero when there are
 * none. It re-reads the count when created and when a matching observer message arrives.
 */
using UnityEngine;
using TMPro;

public class UnspentSkillpointDisplay : MonoBehaviour,ObserverEngine.ObserverListener
{
    public TextMeshProUGUI displayText;
    Captain captain;

    public void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
        captain = Profile.getInstance().activeSession.captain;
        Refresh();
    }

    /// <summary>
    /// The EXP_GAINED payload's first element must be a boxed bool, and the badge refreshes only
    /// when it is true.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "EXP_GAINED")
        {
            if ((bool)message.data[0]) //ready to learn skill
                Refresh();
        }else if (message.key == "SKILL_LEARNED")
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        // Reads the captain from the profile each time instead of using the cached field.
        if (Profile.getInstance().activeSession.captain.GetSparePoints() > 0)
        {
            transform.localScale = Vector3.one;
            displayText.text = Profile.getInstance().activeSession.captain.GetSparePoints().ToString();
        }else
            transform.localScale = Vector3.zero;
    }
}
