/*
 * Keeps one NonfocusableButton among this object's direct children marked as current by calling
 * OnSelect and OnDeselect on the buttons directly with a null event. Buttons report presses upward
 * through OnSelectedChildChanged. SelectNext and SelectPrev step through the children by sibling
 * index and can wrap around. Disabling keeps the index but clears currentButton, so on enable
 * SelectIndex reselects the same slot and the reselect is not skipped as unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace NorviVan.UI
{

    public class NonfocusableMenu : MonoBehaviour, IChildSelectionHandler {

        /// <summary>
        /// Sibling index of the current button, or -1 when it is not a direct child; SelectItem
        /// recomputes it each time the selection changes.
        /// </summary>
        private int index;
        private NonfocusableButton currentButton = null;
        public bool wrap = true;
        public NonfocusableButton CurrentSelection { get { return currentButton; } }
        public UnityEvent ItemChanged = new UnityEvent();
        
        private void OnEnable() {
            SelectIndex(index);
        }

        private void OnDisable() {
            currentButton = null;
        }

        public void OnSelectedChildChanged(ChildSelectionEvent ev) {
            // Deselect events are ignored, so the selection moves only when a button is newly
            // selected.
            if (ev == null || !ev.selected)
                return;
            NonfocusableButton button = ev.target.GetComponent<NonfocusableButton>();
            if (button)
                SelectItem(button);
        }

        public int CalculateSelectionIndex() {
            NonfocusableButton btn = currentButton;
            // Only direct children are compared, so a button nested deeper or placed outside this
            // transform gives -1.
            if( btn != null && btn.transform.IsChildOf(transform)) {
                int count = transform.childCount;
                for (int i = 0; i < count; i++) {
                    if (transform.GetChild(i) == btn.transform)
                        return i;
                }
            }
            return -1;
        }

        public void SelectItem(NonfocusableButton button, bool force = false) {
            if (button == currentButton && !force)
                return;
            // Casting to object bypasses Unity's overloaded null check, so only a true null
            // reference skips the deselect.
            if( null != (object)currentButton) {
                ((Selectable)currentButton).OnDeselect(null);
            }
            currentButton = button;
            index = CalculateSelectionIndex();
            if ((object)button != null) {
                ((Selectable)button).OnSelect(null);
            }
            ItemChanged.Invoke();
        }
        
        /// <summary>
        /// Indices out of range do nothing. A child without a NonfocusableButton passes null, which
        /// clears any current selection and sets index to -1.
        /// </summary>
        public void SelectIndex(int i, bool force = false) {
            if ( i >= 0 && i < transform.childCount)
                SelectItem(transform.GetChild(i)?.gameObject?.GetComponent<NonfocusableButton>(), force);
        }

        public void SelectNext() {
            int count = transform.childCount;
            if (count <= 0)
                return;
            // With 3 children and index 2, wrap gives (2+1)%3 = 0, and with wrap off nothing
            // happens. From index -1 the next index is always 0.
            if( wrap || ( index + 1 < count) ) {
              SelectIndex( ( index + 1 ) % count);  
            }            
        }

        public void SelectPrev() {
            int count = transform.childCount;
            if (count <= 0)
                return;
            if (wrap || (index > 0)) {
                // Adding count keeps the left side non-negative. With 3 children and index 0, wrap
                // gives (3+0-1)%3 = 2, and with wrap off nothing happens.
                SelectIndex((count + index - 1) % count);   
            }            
        }
    }

}
