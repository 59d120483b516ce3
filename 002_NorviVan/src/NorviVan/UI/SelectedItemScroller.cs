/*
 * Scrolls a ScrollRect so that the child chosen by the SelectedChildTracker on the same object
 * stays inside the viewport, with optional padding. From Start it listens to the tracker's
 * selectionChanged. On each change it shifts the content's world position just far enough to bring
 * the item's rect back inside.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    [RequireComponent(typeof(SelectedChildTracker))]
    public class SelectedItemScroller : MonoBehaviour {

        private SelectedChildTracker selectionTracker;
        public ScrollRect scrollRect;
        public Vector2 paddingMin;
        public Vector2 paddingMax;
        private void Start() {
            selectionTracker = GetComponent<SelectedChildTracker>();
            selectionTracker.selectionChanged.AddListener(OnSelectionChanged);
        }

        public void ShowRect(RectTransform rect) {
            RectTransform content = scrollRect.content;
            RectTransform viewport = scrollRect.viewport;
            // dims is how far the content is larger than the viewport on each axis; if neither
            // axis overflows there is nothing to scroll.
            Vector2 dims = content.rect.size - viewport.rect.size;
            if (dims.x <= 0 && dims.y <= 0) {
                return;
            }
            // Both rects are built in world space from the local min corner and size, so the item
            // and the viewport can be compared directly.
            Rect objRect = new Rect(rect.TransformPoint(rect.rect.position), rect.TransformVector(rect.rect.size));
            Rect viewportRect = new Rect(viewport.TransformPoint(viewport.rect.position), viewport.TransformVector(viewport.rect.size));
            Vector2 paddingMin = rect.TransformVector(this.paddingMin);
            Vector2 paddingMax = rect.TransformVector(this.paddingMax);

            Vector2 delta = new Vector2(0, 0);
            // A negative outsideMin means the item sticks out past the padded low edge. For
            // example, item bottom 40, viewport bottom 50 and padding 5 give -15, so delta.y is
            // +15 and the item bottom ends at 55.
            Vector2 outsideMin = objRect.min - viewportRect.min - paddingMin;
            Vector2 outsideMax = objRect.max - viewportRect.max + paddingMax;
            // An axis is adjusted only when the content overflows on it and the ScrollRect allows
            // scrolling along it.
            if (dims.y > 0 && scrollRect.vertical) {
                delta.y -= Mathf.Min(0, outsideMin.y);
                delta.y -= Mathf.Max(0, outsideMax.y);
            }
            if (dims.x > 0 && scrollRect.horizontal) {
                delta.x -= Mathf.Min(0, outsideMin.x);
                delta.x -= Mathf.Max(0, outsideMax.x);
            }
            content.position += new Vector3(delta.x, delta.y, 0);
        }

        private void OnSelectionChanged() {
            GameObject newSelected = selectionTracker.CurrentSelectedChild;
            if (newSelected == true) {
                ShowRect(newSelected.transform as RectTransform);
            }
        }
    }

}
