/*
 * Saves whether simplified fishing is forced, based on which option was last selected when the
 * menu closes. Submitting closes the menu, and closing triggers the save.
 */
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class FishingModeSelection : MonoBehaviour, IMenuEventHandler, ISubmitHandler
    {
        public Selectable challengingMode;
        public Selectable simpleMode;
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
            // Only the simple option sets the flag. The challenging option, or any other last
            // selection, clears it.
            if (selectionTracker.LastSelectedChild == simpleMode.gameObject)
            {
                Debug.Log("OnSubmit easy");
                Profile.GetData().settings.ForceSimplifiedFishingMode = true;
            }
            else
            {
                Debug.Log("OnSubmit hard");
                Profile.GetData().settings.ForceSimplifiedFishingMode = false;
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            GetComponent<SimpleMenu>().Close();
        }
    }
}
