/*
 * A Button that fires OnPress and OnRelease once on each change of its pressed state, found by
 * polling IsPressed every frame. AnimatePress shows the pressed look on demand.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class InteractionButton : Button
    {
        public UnityEvent OnPress = new UnityEvent();
        public UnityEvent OnRelease = new UnityEvent();
        
        private bool wasPressed = false;

        public void AnimatePress(bool down)
        {
            // Passing false for the instant argument lets the transition animate.
            DoStateTransition(down ? SelectionState.Pressed : SelectionState.Normal, false);
        }

        private void Update()
        {
            if (IsPressed() && !wasPressed)
            {
                OnPress.Invoke();
                wasPressed = true;
            }

            if (!IsPressed() && wasPressed)
            {
                OnRelease.Invoke();
                wasPressed = false;
            }
        }
    }
}
