/*
 * Title screen controller. On enable it resets the time scale, and it labels the start button
 * Continue or Start depending on whether a last active session exists. The Load button is shown
 * only when some session has data. Button handlers play a confirm sound and a cursor animation and
 * disable menu input early, then run their action after the cursor's confirm delay. On a fresh
 * launch, CheckControlSelection chains a control-mode menu and then a demo message through
 * one-shot OnClose listeners. Closing the demo message clears the just-launched flag, which ends
 * the chain.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using NorviVan.UI;

namespace NorviVan.UI
{
    public class MainMenu : MonoBehaviour
    {
        public SimpleMenu loadMenu;
        public SimpleMenu optionsMenu;
        public FishCursor fishCursor;

        public GameObject startContinueButton;
        public GameObject loadButton;

        public AudioClip menuMusic;

        private SelectedChildTracker selectionTracker;

        #region Control Selection
        public SimpleMenu controlSelectionMenu;

        public SimpleMenu demoMessageMenu;

        private bool hasSomethingToLoad;


        private void ShowModeSelection()
        {
            // One-shot: OnModeSelectionClosed removes this listener itself, so later closes of the
            // menu don't run the chain again.
            controlSelectionMenu.OnClose.AddListener(OnModeSelectionClosed);
            controlSelectionMenu.Open();
        }

        private void ShowDemoMessage()
        {
            demoMessageMenu.OnClose.AddListener(OnDemoMessageClosed);
            demoMessageMenu.Open();
        }

        private void OnModeSelectionClosed()
        {
            controlSelectionMenu.OnClose.RemoveListener(OnModeSelectionClosed);

            // Within this class only closing the demo message clears this flag, so on a first
            // launch the mode selection is followed by the demo message.
            if (Profile.getInstance().justLaunched)
            {
                ShowDemoMessage();
            }
        }

        private void OnDemoMessageClosed()
        {
            Profile.getInstance().justLaunched = false;
            demoMessageMenu.OnClose.RemoveListener(OnDemoMessageClosed);
        }
        #endregion


        private void Awake()
        {
            selectionTracker = GetComponent<SelectedChildTracker>();
        }

        private void Start()
        {
            MusicHandler.currentHandler.Connect(Profile.getInstance().data.settings);
            MusicHandler.currentHandler.PlayMusic(menuMusic, 1f, true, 0.5f);
        }

        public void CheckControlSelection()
        {
            // On a first launch with no saved data, mode selection is shown and then leads to the
            // demo message. On a first launch with a save, the menu goes straight to the demo
            // message. Once the flag is cleared, neither is shown.
            if (Profile.getInstance().justLaunched && !hasSomethingToLoad)
            {
                ShowModeSelection();
            } else if (Profile.getInstance().justLaunched)
            {
                ShowDemoMessage();
            }
        }

        void OnEnable()
        {
            // Restores normal time on every enable, so scaled-time updates run whatever scale
            // earlier gameplay left behind.
            Time.timeScale = 1;
            RefreshMenuState();
        }

        private void RefreshMenuState()
        {
            var txt = startContinueButton.GetComponentInChildren<TMPro.TMP_Text>();
            if (Profile.getInstance().data.LastActiveSession() != null)
            {
                txt.text = TranslationHandler.Translate("main_menu.continue");
            }
            else
            {
                txt.text = TranslationHandler.Translate("main_menu.start");
            }

            // Scans every slot; null entries and empty sessions don't count toward having
            // something to load.
            hasSomethingToLoad = false;
            foreach (var session in Profile.GetData().sessions)
            {
                if (session != null && !session.empty)
                {
                    hasSomethingToLoad = true;
                }
            }
            loadButton.SetActive(hasSomethingToLoad);
        }


        private void Update()
        {
        }

        private void DelayedAction(Action action)
        {
            MusicHolder.instance.PlayButtonConfirm();
            fishCursor.ConfirmAnimation();
            GetComponent<SimpleMenu>().EarlyDisableInput();
            Util.RunAfterRealtime(this, fishCursor.GetConfirmDelay(), action);
        }

        public void StartOrContinue()
        {
            DelayedAction(() => SceneSwitcher.instance.ActivateLastGameScene());
        }
        public void LoadGame()
        {
            DelayedAction(() => loadMenu.Open());
        }
        public void Options()
        {
            DelayedAction(() => optionsMenu.Open());
        }
        public void Quit()
        {
            // Quit skips the confirm delay and saves the profile just before exiting.
            Profile.getInstance().Save(true);
            Application.Quit();
        }
        public void SelectionChanged()
        {
            // Only a non-null current selection returns the cursor to idle.
            if (selectionTracker.CurrentSelectedChild)
            {
                fishCursor.Idle();
            }
        }
    }
}
