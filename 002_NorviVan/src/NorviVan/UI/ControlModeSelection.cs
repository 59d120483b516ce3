/*
 * Stores the player's last highlighted option as the saved preferred input mode once the selection
 * menu closes. Submitting only closes the menu, and the Closed menu event then triggers the
 * update.
 */
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class ControlModeSelection : MonoBehaviour, IMenuEventHandler, ISubmitHandler
    {
        public Selectable keyboardMode;
        public Selectable mouseMode;
        public SelectedChildTracker selectionTracker;

        public void OnMenuEvent(MenuEvent ev)
        {
            if (ev.type == MenuEvent.Type.Open) { }
            else if (ev.type == MenuEvent.Type.Closed)
            {
                UpdateMode();
            }
        }

        private void UpdateMode()
        {
            // Any last selection other than the keyboard option counts as mouse-only, including no
            // recorded selection at all.
            if (selectionTracker.LastSelectedChild == keyboardMode.gameObject)
            {
                Debug.Log("Keyboard mode");
                Profile.GetData().settings.PrefferedInputMode = Settings.InputMode.KeyboardOrController;
            }
            else
            {
                Debug.Log("Mouse mode");
                Profile.GetData().settings.PrefferedInputMode = Settings.InputMode.MouseOnly;
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            GetComponent<SimpleMenu>().Close();
        }
    }
}
