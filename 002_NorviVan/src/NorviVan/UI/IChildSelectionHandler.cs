/*
 * Receiver interface for ChildSelectionEvent, which is delivered up the hierarchy through
 * ExecuteEvents.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace NorviVan.UI {
    public interface IChildSelectionHandler : IEventSystemHandler {
        void OnSelectedChildChanged(ChildSelectionEvent ev);
    }
}
