/*
 * Offers to end the demo once a chosen quest step finishes, and leads the player either back to
 * the main menu or out to a store page. Start registers for quest-step events and adds this object
 * as a dialog provider. When the step finishes, a confirm window asks the player, and a yes opens
 * the end screen. A "Luna" dialog menu entry brings the same question back any time after the
 * step's flag is above 0.
 */
using UnityEngine;

using DG.Tweening;
using NorviVan.UI;
using UnityEngine.UI;

namespace NorviVan.LevelScripts
{
    public class EndOfDemo : MonoBehaviour, DialogActionProvider
    {
        public string quest;
        public string step;
        public ConfirmWindow confirmWindow;
        public SimpleMenu endScreen;
        public FishCursor fishCursor;
        public Image background;
        public GameObject content;

        void Awake() {
        }

        void Start()
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener<QuestStepFinished>(OnQuestStepFinished);
            QuestRunner.current.AddDialogProvider(this);
        }

        void OnQuestStepFinished(object o, QuestStepFinished ev)
        {
            Debug.Log(string.Format("quest {0} {1}", ev.quest, ev.step));
            if (ev.quest.id == quest && ev.step.stepId == step)
            {
                OfferEndOfDemo();
            }
        }

        private void OfferEndOfDemo() {
            // Only a confirmed answer opens the end screen; a declined answer leaves the game
            // running and the offer can be reopened from the dialog menu.
            confirmWindow.Question(TranslationHandler.Translate("endofdemo.do_you_want_end"), (bool confirmed) => {
                if (confirmed) {
                    ShowEndScreen();
                }
            });
        }

        private void ShowEndScreen() {
            endScreen.Open();
        }

        public void AnimateEndScreen() {
            background
                .DOFade(1, 0.8f)
                .From(0);
        }

        public void ToMainMenu() {
            // The end screen's input is disabled first, and the session and profile are saved
            // before the delay. The scene switch itself waits for the cursor's confirm delay so
            // the confirm animation can play.
            fishCursor.ConfirmAnimation();
            endScreen.EarlyDisableInput();
            FindObjectOfType<GameSessionLoader>().SaveToActiveSession();
            var profile = Profile.getInstance();
            profile.Save(true);
            Util.RunAfterRealtime(this, fishCursor.GetConfirmDelay(), () => {
                SingletonTemplate<SceneSwitcher>.instance.SwitchMainMenu();
            });
        }

        public void WishList() {
            fishCursor.ConfirmAnimation();
            Util.RunAfterRealtime(this, fishCursor.GetConfirmDelay(), () => {
                Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/Lunas_Fishing_Garden/");
                Application.OpenURL("steam://openurl/https://store.steampowered.com/app/STEAM_APP_ID/Lunas_Fishing_Garden/");
            });
        }

        public void GetDialogActions(string character, DialogActions result)
        {
            // Only the character "Luna" gets the end-demo entry; every other dialog is left
            // untouched.
            if (character != "Luna") return;

            // A flag above 0 means the step is done, so the entry shows up only after the offer
            // has fired once.
            if (QuestRunner.current.States.GetFlag(quest, step) > 0) {
                result.AddMenuAction(TranslationHandler.Translate("demo.end_demo"), null, OfferEndOfDemo, false);
            }
        }
    }
}
