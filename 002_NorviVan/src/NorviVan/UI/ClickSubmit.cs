/*
 * Turns left clicks into submit events on this object: a single click when submitOnSingleClick is
 * set, otherwise a double click when submitOnDoubleClick is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class ClickSubmit : MonoBehaviour, IPointerClickHandler
    {
        public bool submitOnDoubleClick = true;
        public bool submitOnSingleClick = false;
        public void OnPointerClick(PointerEventData eventData)
        {
            // Single-click mode takes precedence; while it is on, a second click (clickCount 2)
            // submits nothing.
            if (submitOnSingleClick)
            {
                if (eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Left)
                {
                    ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.submitHandler);
                }
            }
            else if (submitOnDoubleClick)
            {
                if (eventData.clickCount == 2 && eventData.button == PointerEventData.InputButton.Left)
                {
                    ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.submitHandler);
                }
            }
        }
    }
}
