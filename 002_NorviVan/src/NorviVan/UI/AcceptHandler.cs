/*
 * Fires onSubmit on a submit event, then passes the event on to the nearest submit handler above
 * this object through EventBubbler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class AcceptHandler : EventBubbler<ISubmitHandler>, ISubmitHandler
    {

        public UnityEvent onSubmit;
        public void OnSubmit(BaseEventData eventData)
        {
            onSubmit.Invoke();
            Forward(eventData, (handler, data) => handler.OnSubmit(data));
        }
    }
}
