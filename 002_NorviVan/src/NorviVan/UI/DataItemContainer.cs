/*
 * Keeps one child per data item, taking children from IxnenexPoolManager and returning them to it,
 * and hands each item to its child's IDataItemDisplay. SetData resizes the children, fills them in
 * order and then restores the selection. It reuses the previously selected row index, clamped to
 * the new count, or selects a default row if the container itself or one of its rows was selected.
 * When the container object itself is selected, a coroutine waits a frame and moves the selection
 * onto a row. Child selection changes reported through OnSelectedChildChanged update lastIndex,
 * which SelectDefault reuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class DataItemContainer : MonoBehaviour, ISelectHandler, IChildSelectionHandler
    {
        public GameObject itemPrefab;

        /// <summary>
        /// Set by SetData so that Start does not clear rows that were filled before Start ran.
        /// </summary>
        private bool dataSet;

        private bool selectLastAsDefault = true;
        /// <summary>
        /// -1 means no remembered row; SelectIndex then falls back to the first child.
        /// </summary>
        private int lastIndex = -1;
        
        private SelectedChildTracker selectionTracker;
        
        private void Start()
        {
            if (!dataSet)
            {
                Clear();
            }
        }

        private void Update()
        {
        }
        
        private void ResizeElements(int count)
        {
            var current = transform.childCount;
            // Surplus children are taken from the end, then detached and deactivated before they
            // go back to the pool.
            while (current > count)
            {
                current--;
                var c = transform.GetChild(current);
                c.transform.SetParent(null);
                c.gameObject.SetActive(false);
                IxnenexPoolManager.Return(c.gameObject);
            }

            for (;current<count; current++)
            {
                var obj = IxnenexPoolManager.Create(itemPrefab, Vector3.zero, Quaternion.identity);
                obj.transform.SetParent(transform, false);
                // Reset because SetParent with worldPositionStays false keeps whatever local scale
                // the object already had.
                obj.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        public int CalculateSelectionIndex()
        {
            var currentObj = EventSystem.current?.currentSelectedGameObject;
            // Only a direct child counts; a selected grandchild or an unrelated object gives -1.
            if (currentObj?.transform.parent == transform)
            {
                var len = transform.childCount;
                for (int i = 0; i < len; i++)
                {
                    if (transform.GetChild(i) == currentObj.transform)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private void SelectIndex(int i)
        {
            if (i >= 0 && i < transform.childCount)
            {
                EventSystem.current.SetSelectedGameObject(transform.GetChild(i).gameObject);
            }
            else
            {
                if (transform.childCount > 0)
                {
                    EventSystem.current.SetSelectedGameObject(transform.GetChild(0).gameObject);
                }
            }
        }

        public void SetData(ICollection<object> items)
        {
            dataSet = true;
            var transform = this.transform;
            // The selected row index is read before resizing, because a row removed by the resize
            // could no longer be found.
            var selected = CalculateSelectionIndex();
            ResizeElements(items.Count);
            int index = 0;
            var wasSelected = EventSystem.current?.currentSelectedGameObject == gameObject;
            foreach (var item in items)
            {
                var itemObj = transform.GetChild(index);
                itemObj.GetComponent<IDataItemDisplay>().SetData(item);
                index++;
            }

            // Example: with row 5 selected and 3 new items, index Math.Min(5, 2) = 2 is selected.
            // With 0 items, a previous row selection falls to SelectDefault, which selects the
            // container itself.
            if (selected >= 0 && items.Count > 0)
            {
                SelectIndex(Math.Min(selected, items.Count-1));
            }
            else if (wasSelected || selected >= 0)
            {
                SelectDefault();
            }
        }

        public void Clear()
        {
            ResizeElements(0);
        }

        private void SelectDefault()
        {
            if (transform.childCount > 0)
            {
                if (selectLastAsDefault)
                {
                    SelectIndex(lastIndex);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(transform.GetChild(0).gameObject);
                }
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        private IEnumerator UpdateSelectionI()
        {
            // Waiting one frame lets the selection settle; if it has moved away from the container
            // in the meantime, nothing is changed.
            yield return null;
            if (EventSystem.current.currentSelectedGameObject == gameObject)
            {
                SelectDefault();
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            StartCoroutine(UpdateSelectionI());
        }

        public void RefreshItemViews()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                var view = child.GetComponent<IDataItemDisplay>();
                if (view != null)
                {
                    // Giving each row its own data again makes it redraw from state that may have
                    // changed since the data was first set.
                    view.SetData(view.GetData());
                }
            }
        }

        public SelectedChildTracker SelectionTracker
        {
            get
            {
                if (selectionTracker == null)
                {
                    selectionTracker = GetComponent<SelectedChildTracker>();
                }

                return selectionTracker;
            }
        }

        public object SelectedData
        {
            get
            {
                var childItem = SelectionTracker?.LastSelectedChild?.GetComponent<IDataItemDisplay>();
                return childItem?.GetData();
            }
        }

        public void OnSelectedChildChanged(ChildSelectionEvent ev)
        {
            if (selectLastAsDefault)
            {
                lastIndex = CalculateSelectionIndex();
            }
        }
    }
}
