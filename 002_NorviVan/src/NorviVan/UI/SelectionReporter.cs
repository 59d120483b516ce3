/*
 * Forwards this object's select and deselect callbacks as ChildSelectionEvents to the nearest
 * IChildSelectionHandler on itself or an ancestor, such as a SelectedChildTracker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class SelectionReporter : MonoBehaviour, ISelectHandler, IDeselectHandler {
        private void EmitEvent(bool select) {
            ChildSelectionEvent ev = new ChildSelectionEvent(gameObject, select);
            ExecuteEvents.ExecuteHierarchy<IChildSelectionHandler>(gameObject, ev, (handler, data) => handler.OnSelectedChildChanged((ChildSelectionEvent)data));
        }
        public void OnDeselect(BaseEventData eventData) {
            EmitEvent(false);
        }

        public void OnSelect(BaseEventData eventData) {
            EmitEvent(true);
        }

    }

}
