/*
 * Save-slot menu. On opening it lists every profile session; submit loads the selected slot. A
 * slot with progress can be erased after a confirmation prompt, reached through a button or the
 * DestroyBuilding input. OnItemChanged shows the erase button only for slots that hold data. The
 * open and close animations go through MenuManager with an overlay and a vertical offset of 1500.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using NorviVan.UI;

namespace NorviVan.UI
{
    public class LoadMenu : MonoBehaviour, IMenuEventHandler, ISubmitHandler
    {
        public DataItemContainer sessionItems;
        public SelectedChildTracker sessionSelection;
        public GameObject eraseButton;
        public ConfirmWindow confirmWindow;
        private Rewired.Player inputHandler;

        void Awake()
        {
            inputHandler = Rewired.ReInput.players.GetPlayer(0);
        }

        void RefreshData()
        {
            var data = new List<object>();
            var sessions = Profile.getInstance().data.sessions;
            // The array index becomes the slot number, which is later used to load or erase that
            // session and is shown to players as index + 1.
            for (int it = 0; it < sessions.Length; it++)
            {
                data.Add(new ProfileDisplayData() { session = sessions[it], index = it });
            }
            sessionItems.SetData(data);
        }

        public void OnOpen()
        {
            RefreshData();
        }

        public void OpenAnimation()
        {
            MenuManager.OpenWithOverlay(GetComponent<IMenu>(), new Vector2(0, 1500), () => { });
        }

        public void CloseAnimation()
        {
            MenuManager.CloseWithOverlay(GetComponent<IMenu>(), new Vector2(0, 1500), () => { }, 0.33f, true, true);
        }

        public void Erase()
        {
            var item = sessionSelection.CurrentSelectedChild?.GetComponent<LoadProfileItem>();
            // Empty slots are skipped, so the prompt appears only when there is progress to lose.
            if (item != null && !item.GetItem().session.empty)
            {
                var message = string.Format(TranslationHandler.Translate("Do you really want to erase Profile {0}? Progress will be lost."), item.GetItem().index + 1);
                // The erase happens only inside the callback, when the player accepts. Cancelling
                // leaves the slot untouched.
                confirmWindow.Question(message, confirmed =>
                {
                    if (confirmed)
                    {
                        item.EraseThis();
                    }
                });
            }
        }

        void Update()
        {
            // Polled every frame, so the erase shortcut works whenever this component updates,
            // separately from the menu's submit handling.
            if (inputHandler.GetButtonDown("DestroyBuilding"))
            {
                Erase();
            }
        }

        public void OnItemChanged()
        {
            var someItem = sessionSelection.CurrentSelectedChild?.GetComponent<LoadProfileItem>();
            // With nothing selected, the erase button keeps its previous state.
            if (someItem == null)
            {
                return;
            }

            eraseButton.SetActive(!someItem.GetItem().session.empty);
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            if (ev.type == MenuEvent.Type.Open) {
                OnOpen();
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            LoadSelected();
        }

        public void LoadSelected()
        {
            var item = sessionSelection.CurrentSelectedChild?.GetComponent<LoadProfileItem>();
            if (item == null)
            {
                return;
            }

            // There is no empty check here: the slot index is passed on whether or not the session
            // holds data.
            SceneSwitcher.instance.LoadGameScene(item.GetItem().index);
        }
    }
}
