/*
 * Fires onCancel on a cancel event, then passes the event on to the nearest cancel handler above
 * this object through EventBubbler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class CancelHandler : EventBubbler<ICancelHandler>, ICancelHandler
    {
        public UnityEvent onCancel;
        public void OnCancel(BaseEventData eventData)
        {
            onCancel.Invoke();
            Forward(eventData, (handler, data) => handler.OnCancel(data));
        }
    }
}
