/*
 * Base for handlers that, after handling an event, pass it to the nearest handler of the same
 * interface on the parent or above, unless forwardToParent is off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class EventBubbler<I> : MonoBehaviour where I :IEventSystemHandler
    {
        public bool forwardToParent = true;
        
		protected void Forward(BaseEventData data, ExecuteEvents.EventFunction<I> functor)
		{
			if (forwardToParent)
			{
				var parent = transform.parent?.gameObject;
				if (parent == null)
				{
					return;
				}
				
				var handler = ExecuteEvents.GetEventHandler<I>(parent);
				if (handler == null)
				{
					return;
				}
				ExecuteEvents.Execute(handler, data, functor);
			}
		}
    }
}
