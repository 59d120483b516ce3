/*
 * Button that, on a left press, tells an IChildSelectionHandler on itself or an ancestor that it
 * was selected, then calls its own OnSelect before the normal press handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorviVan.UI {

    public class NonfocusableButton : Button 
    {
        public override void OnPointerDown(PointerEventData eventData) 
        {
            // Other mouse buttons are ignored completely, and the base press handling is skipped
            // for them too.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;            
            ChildSelectionEvent ev = new ChildSelectionEvent(gameObject, true);
            // ExecuteHierarchy delivers the event only to the first object, starting from this one
            // and going up, that implements the handler.
            ExecuteEvents.ExecuteHierarchy<IChildSelectionHandler>(gameObject, ev, (handler, data) => handler.OnSelectedChildChanged((ChildSelectionEvent) data)  );
            this.OnSelect(eventData);
            base.OnPointerDown(eventData);
        }
    }

}
