/*
 * Event-system handler interface for objects that receive MenuEvent messages.
 */
using UnityEngine.EventSystems;

namespace NorviVan.UI {
    public interface IMenuEventHandler : IEventSystemHandler {
        void OnMenuEvent(MenuEvent ev);
    }
}
