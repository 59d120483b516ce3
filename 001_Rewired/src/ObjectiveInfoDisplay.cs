/*
 * Keeps an objective text current. During the tutorial (steps below 13) it shows the translated
 * step name; otherwise it shows the progress string of the map's win condition. Awake hides the
 * display when the map has no win condition or its type is GO_TO_SECTOR. Otherwise Awake
 * subscribes to the objectives channel plus one channel for each major goal present, seeds
 * GET_RICH with current gold and refreshes SUPPLY_INNS progress. Receive maps each message key to
 * a progress update on the matching condition and then calls Refresh.
 */
using static ObserverEngine;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ObjectiveInfoDisplay : MonoBehaviour, ObserverListener
{
    public TextMeshProUGUI displayText;
    private Wincondition activeCondition;

    public const string OBJECTIVE_CHANNEL = "objectives";
    public const string REFRESH_MSG = "objrefresh";

    public void Refresh()
    {
        Profile profile = Profile.getInstance();
        if((int)profile.activeSession.tutorialStep < 13)
        {
            //Tutorial instructions in the tutorial mode
            displayText.text = TranslationHandler.Translate(profile.activeSession.GetTutorialStepName());
        } else
        {
            // Outside the tutorial, the text comes entirely from the win condition's getProgress
            // for the active session.
            displayText.text = profile.activeSession.currentMap.gamemodeSettings.wincondition.getProgress(Profile.getInstance().activeSession);
        }
    }

    void Awake()
    {
        Profile profile = Profile.getInstance();
        activeCondition = profile.activeSession.currentMap.gamemodeSettings.wincondition;
        if(profile.activeSession.currentMap.gamemodeSettings.wincondition == null || profile.activeSession.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.GO_TO_SECTOR)
        {
            gameObject.SetActive(false);
            return;
        }

        SingletonTemplate<ObserverEngine>.instance.AddListener(OBJECTIVE_CHANNEL, this);
        // Gold goal progress is seeded from current gold, so the first Refresh already shows the
        // right value.
        if(profile.activeSession.GetMajorGoal(Wincondition.ConditionType.GET_RICH) != null)
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener("resources", this);
            profile.activeSession.GetMajorGoal(Wincondition.ConditionType.GET_RICH).SetProgress(Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        }
        if(profile.activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) != null)
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener("monster", this);
        }
        if(profile.activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null)
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener("lighthouse", this);
        }
        if(profile.activeSession.GetMajorGoal(Wincondition.ConditionType.PLANT_PLANTS) != null)
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener("botanical", this);
        }
        if(profile.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS) != null)
        {
            (profile.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS) as SupplyInnsCondition).RefreshProgress(Profile.getInstance().activeSession);
        }
        Refresh();
    }

    public void Receive(ObserverMessage message)
    {
        Profile profile = Profile.getInstance();
        // A "resource" message sets GET_RICH progress to the current gold total rather than using
        // the message's data.
        if(message.key == "resource")
        {
            profile.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.GET_RICH).SetProgress(Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
            Refresh();
        } else
        {
            // Apples add data[0] to FEED_THE_MONSTER progress, whereas build progress replaces
            // BUILD_A_LIGHTHOUSE progress with data[0].
            if(message.key == "apples")
            {
                profile.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER).AddToProgress((int)message.data[0]);
            } else
            {
                if(message.key == "buildprogress")
                {
                    profile.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).SetProgress((int)message.data[0]);
                } else
                {
                    // A "br" message sets PLANT_PLANTS progress to 1 regardless of its data.
                    if(message.key == "br")
                    {
                        profile.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS).SetProgress(1);
                    }
                }
            }
            // Refresh runs for every key in this branch, so any other message, such as
            // REFRESH_MSG, just redraws the text.
            Refresh();
        }
    }
}
