/*
 * Reacts to game-state broadcasts from the ObserverEngine, registering its channels in Awake.
 * Receive dispatches on the message key. Victory messages grant achievements and either end the
 * game with a victory screen or mark a sub-goal complete. Defeat messages show the defeat menu,
 * possibly after a bank bailout, and experience messages show a toast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MajorGameEvents : MonoBehaviour, ObserverEngine.ObserverListener
{
    public const string GAME_STATE_CHANNEL = "GAME_STATE";
    public const string GAME_VICTORY_MESSAGE = "GAME_VICTORY";
    public const string GAME_DEFEAT_MESSAGE = "GAME_DEFEAT";
    public GamepadMultiRowMenu victoryMenu;
    public DefeatMenu defeatMenu;
    public CampaignVictoryMenu campaignVictoryMenu;


    public void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener(GAME_STATE_CHANNEL, this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("", this);
        
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == GAME_VICTORY_MESSAGE)
        {
            GameSession currentSession = Profile.getInstance().activeSession;
            // data[0] must hold a Wincondition.ConditionType; the achievements below are granted
            // for a matching type even when the method returns right afterwards.
            Wincondition.ConditionType currentCondition = (Wincondition.ConditionType)message.data[0];
            switch (currentCondition)
            {
                case Wincondition.ConditionType.GET_RICH:
                    AchievementWrapper.Complete(AchievementWrapper.AType.GET_RICH);
                    break;
                case Wincondition.ConditionType.FEED_THE_MONSTER:
                    AchievementWrapper.Complete(AchievementWrapper.AType.FEED_FISH_GOD);
                    break;
                case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
                    AchievementWrapper.Complete(AchievementWrapper.AType.LIGHTHOUSE_BUILDER);
                    break;
                case Wincondition.ConditionType.SUPPLY_INNS:
                    AchievementWrapper.Complete(AchievementWrapper.AType.SUPPLIER);
                    break;
            }

            // Once the map's overall win condition has triggered or the victory menu is already
            // up, further victory messages only grant achievements.
            if (currentSession.currentMap.gamemodeSettings.wincondition.triggered ||
                victoryMenu.gameObject.activeInHierarchy)
            {
                return;
            }
            // A message for the map's own win condition ends the game; any other condition type is
            // treated as a sub-goal in the else branch.
            if (currentSession.currentMap.gamemodeSettings.wincondition.conditionType == currentCondition)
            {
                // The multi-condition story campaign uses the standard victory menu only once flag
                // CO is set.
                if (currentCondition != Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE || currentSession.hasFlag("CO"))
                {
                    // The menu opens after a half-second delay; the selection indicator is hidden
                    // right after the open call and reactivated by the overlay's completion
                    // callback.
                    DOTween.Sequence().AppendInterval(0.5f).OnComplete(() =>
                        {
                         MenuManager.OpenWithOverlay(victoryMenu.gameObject, victoryMenu.transform.GetChild(0).gameObject, victoryMenu, new Vector2(0, -1500), (() =>
                         {
                             victoryMenu.selectionIndicator.gameObject.SetActive(true);
                             victoryMenu.RefreshIndicator();
                         } )); 
                         victoryMenu.selectionIndicator.gameObject.SetActive(false);
                        }
                    );
                }
                else
                {
                    // The story campaign ends with its slideshow.
                    campaignVictoryMenu.Show();
                }

            }
            else
            {
                Debug.Log("Marking condition "+currentCondition+" as done");
                Wincondition condition2Disable = currentSession.currentMap.gamemodeSettings.GetCondition(currentCondition);
                if (condition2Disable != null)
                {
                    condition2Disable.triggered = true;
                    ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("major_goal_complete"), condition2Disable.GetName()), true);
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1f, 1f, 1f, true);
                    // Adding LR here is what lets Mail.CheckReceiveMail deliver letter 6; the
                    // Contains check keeps the flag from being added twice.
                    if (currentCondition == Wincondition.ConditionType.BUILD_A_LIGHTHOUSE && !currentSession.flagList.Contains("LR"))
                    {
                        currentSession.flagList.Add("LR");
                    }
                    if (currentSession.currentMap.gamemodeSettings.wincondition is MultipleConditions)
                    {
                        currentSession.currentMap.gamemodeSettings.wincondition.AddToProgress(1);
                        MultipleConditions tempCondition = Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition as MultipleConditions;
                        //You now need to find a new condition to be your next highest priority
                        for (int i = 0; i < tempCondition.allConditions.Count; i++)
                        {
                            // Selects the first condition that is revealed but not yet triggered;
                            // if none qualifies, the selected index stays as it was and no refresh
                            // message is sent.
                            if (!tempCondition.allConditions[i].triggered && tempCondition.allConditions[i].revealed)
                            {
                                tempCondition.currentlySelectedConditionIndex = i;
                                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
                                break;
                            }
                        }
                    }
                }
            }
        }
        else if (message.key == GAME_DEFEAT_MESSAGE)
        {
            // The defeat menu is activated in every case; show_gameover and remainder only change
            // what Show is given at the end.
            defeatMenu.gameObject.SetActive(true);
            //if the player has an invested bank, bail them out instead of showing the gameover menu.
            //does the player own the requisite building? Get a check on. Also store the amount:
            List<IslandMapStruct> found_banks = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_bank");
            bool show_gameover = true;
            int remainder = 0;
            if (found_banks.Count > 0)
            {
                // Only the first island with a bank, and its first tile, is consulted.
                BankTileStruct bank = found_banks[0].tiles[0] as BankTileStruct;
                // The small negative tolerance lets an investment of zero, or a float just below
                // it, still qualify for the bailout.
                if (bank.investment >= (-0.00001f))
                {
                    //no, don't show gameover.
                    int amount = Mathf.Abs(Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))*2; 
                    if (amount < 250)
                    {
                        amount = 500;
                    }
                    else
                    {
                        amount *= 2;
                    }
                    AchievementWrapper.Complete(AchievementWrapper.AType.TOO_BIG_TO_FAIL);
                    Profile.getInstance().activeSession.resources.ChangeMoneyBy(amount);
                    // The bank is charged double the bailout; e.g. investment 300 and bailout 500
                    // leave -700, reported as a remainder of 700 to repay.
                    bank.investment -= amount * 2;
                    if (bank.investment < 0f) {
                        remainder = (int)(-bank.investment);//we want it as a positive number - this is how much you have to pay back
                    }
                        
                    show_gameover = false;
                        
                }
            }
            defeatMenu.Show(show_gameover, remainder);
        }
        else if (message.key == "EXP_GAINED" && ((bool) message.data[0]))
        {
            // The EXP_GAINED payload is cast to bool, so data[0] must hold a bool; this toast
            // appears only when it is true.
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("you_feel_stronger_seek_giants"), false);
        }
        
    }
}
