/*
 * Tracks which child of this object is selected, using ChildSelectionEvents that SelectionReporter
 * or NonfocusableButton send up the hierarchy, and moves an optional cursor object onto that
 * child. When onlyDirectChildren is set, an event target is first mapped to the direct child that
 * contains it. The tracker keeps the current selection, which a deselect clears, and the last
 * non-null selection, and raises a separate UnityEvent when each one changes. Either selection can
 * drive the cursor, and both getters return null for destroyed or inactive objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Rewired;
using UnityEngine.Events;

namespace NorviVan.UI
{
    /// <summary>
    /// Event payload carrying the object whose selection changed and whether it became selected;
    /// the EventSystem argument defaults to null.
    /// </summary>
    public class ChildSelectionEvent : BaseEventData {
        public bool selected;
        public GameObject target;
        public ChildSelectionEvent(GameObject target, bool selected, EventSystem eventSystem = null) : base(eventSystem) {
            this.target = target;
            this.selected = selected;
        }
    }

    public class SelectedChildTracker : MonoBehaviour, IChildSelectionHandler {

        /// <summary>
        /// Unity's bool conversion of a GameObject is false once the object is destroyed, so this
        /// returns null for destroyed objects as well as for objects that are inactive in the
        /// hierarchy.
        /// </summary>
        private GameObject ReturnActiveObject(GameObject o) {
            if (o == true && o.activeInHierarchy)
                return o;
            return null;
        }

        public GameObject cursor;
        private Vector3 cursorOffset;
        public bool onlyDirectChildren = true;
        public bool animate = false;
        /// <summary>
        /// When set, the cursor follows the last selected child, so it stays in place on a deselect
        /// instead of being hidden.
        /// </summary>
        public bool useLastSelectedChild = false;
        /// <summary>
        /// When set, the cursor is reparented under the selected child on each update, so it moves
        /// along with that child.
        /// </summary>
        public bool setCursorParent = true;
        private GameObject currentSelectedChild = null;
        private GameObject lastSelectedChild = null;
        public GameObject CurrentSelectedChild { get { return ReturnActiveObject(currentSelectedChild); } } 
        public GameObject LastSelectedChild { get { return ReturnActiveObject(lastSelectedChild); } } 
        public UnityEvent selectionChanged = new UnityEvent();
        public UnityEvent lastSelectedChanged = new UnityEvent();
        private Tween cursorAnimation = null;


        public void UpdateCursorPosition() {
            if (cursor == null)
                return;
            GameObject selectedChild = useLastSelectedChild ? LastSelectedChild : CurrentSelectedChild;
            if (selectedChild == null) {
                cursor.SetActive(false);
                return;
            }
            cursor.SetActive(true);

            Vector3 oldPosition = cursor.transform.position;
            bool animationAllowed = this.animate;
            if (setCursorParent) {
                // This checks the cursor's old parent, before reparenting: if the parent is
                // missing or inactive, the cursor jumps straight to the target instead of tweening
                // from its old spot.
                if (cursor.transform.parent == null || !cursor.transform.parent.gameObject.activeInHierarchy) {
                    animationAllowed = false;
                }
                cursor.transform.SetParent(selectedChild.transform);
            }
            Vector3 newPosition = selectedChild.transform.position;
            if (animationAllowed) {         
                // The cursor is placed on the target first, and From then starts the tween at the
                // old position, so the visible motion runs from old to new. Any running tween is
                // completed first so that two moves never overlap.
                cursor.transform.position = selectedChild.transform.position;
                if (cursorAnimation != null)
                    cursorAnimation.Complete();
                if (setCursorParent) {
                    // Under the new parent the target is the local origin, so the tween starts
                    // from the old world position converted into the child's local space.
                    // SetUpdate(true) runs the 0.2 s tween on unscaled time, so it still moves
                    // when timeScale is 0.
                    cursorAnimation = cursor.transform.DOLocalMove(new Vector3(0, 0, 0), 0.2f).From(selectedChild.transform.InverseTransformPoint(oldPosition)).SetUpdate(true);
                }
                else {
                    cursorAnimation = cursor.transform.DOMove(newPosition, 0.2f).From(oldPosition).SetUpdate(true);
                }
                
            }  else 
            {
                cursor.transform.position = selectedChild.transform.position;
            }
        }

        private void UpdateCurrentSelected(GameObject newSelection) {
            // Selecting the same object again does nothing, so listeners fire only when the
            // selection really changes.
            if (newSelection != this.currentSelectedChild) {
                this.currentSelectedChild = newSelection;
                // A null selection clears the current child but never the last one, so
                // lastSelectedChild always holds the most recent non-null choice.
                if (currentSelectedChild != null && currentSelectedChild != lastSelectedChild) {
                    lastSelectedChild = currentSelectedChild;
                    lastSelectedChanged.Invoke();
                }
                selectionChanged.Invoke();
                if (cursor != null) {
                    UpdateCursorPosition();
                }
            }
        }

        public void OnSelectedChildChanged(ChildSelectionEvent ev) {
            if (ev.selected && onlyDirectChildren) {
                Transform obj = ev.target.transform;
                // Walks up from the target to the ancestor whose parent is this transform; for a
                // tracker T with a child Row that holds Label, an event from Label walks up to Row
                // and selects Row. If the walk reaches the root, obj becomes null and the event is
                // dropped.
                while (obj != null && obj.parent != transform) {
                    obj = obj.parent;
                }
                if ( obj?.transform?.parent == transform)
                    UpdateCurrentSelected(obj.gameObject);
            } else {
                // Deselects, and every event when onlyDirectChildren is off, use the target as it
                // is. A deselect clears the current selection no matter which child sent it.
                UpdateCurrentSelected(ev.selected ? ev.target : null);
            }
        }

        private static void AddComponent(GameObject child) {
            if (child.GetComponent<SelectionReporter>() == null) {
                child.AddComponent<SelectionReporter>();
            }
        }

    }

}
