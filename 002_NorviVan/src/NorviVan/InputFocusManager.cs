/*
 * Keeps a stack of input consumers in which only the top one should receive input. Push disables
 * the old top and enables the new one, and Pop disables the top and re-enables the one beneath it.
 * InputEnable receives true when a consumer is placed on top and false when a Pop uncovers it. The
 * most recently awakened manager is exposed through the static currentManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace NorviVan
{
    public class InputFocusManager : MonoBehaviour
    {
        public bool destroyDuplicates;
        public Player player;

        // the focus manager that is in control of input
        public static InputFocusManager currentManager;

        public interface IInputConsumer
        {
            string GetId();
            void InputEnable(bool firstTime);
            void InputDisable();
        }

        public delegate void OnActionCallback();
        /// <summary>
        /// Used as a stack whose top is the last element; index 0 is the bottom.
        /// </summary>
        List<IInputConsumer> activeConsumers = new List<IInputConsumer>();
        /// <summary>
        /// Mirrors the top of activeConsumers; Pop relies on the two matching.
        /// </summary>
        IInputConsumer currentConsumer;

        private void Awake()
        {
            currentManager = this;

        }

        /// <summary>
        /// There is no duplicate check, so pushing a consumer that is already in the list adds a
        /// second entry.
        /// </summary>
        public void Push(IInputConsumer newConsumer)
        {
            if (activeConsumers.Count > 0)
            {
                activeConsumers[activeConsumers.Count - 1].InputDisable();
            }
            activeConsumers.Add(newConsumer);
            newConsumer.InputEnable(true);
            currentConsumer = newConsumer;
        }
        /// <summary>
        /// Does nothing on an empty stack.
        /// </summary>
        public void Pop()
        {
            if (activeConsumers.Count > 0)
            {
                // Assumes currentConsumer is the top of the list.
                currentConsumer.InputDisable();
                activeConsumers.RemoveAt(activeConsumers.Count - 1);
                if (activeConsumers.Count > 0)
                {
                    currentConsumer = activeConsumers[activeConsumers.Count - 1];
                    currentConsumer.InputEnable(false);
                }
                else
                {
                    currentConsumer = null;
                }


            }
        }

        /// <summary>
        /// A consumer below the top is dropped without any InputDisable or InputEnable call. Only
        /// its first occurrence is removed, and a consumer not in the list is ignored.
        /// </summary>
        public void Remove(IInputConsumer consumer)
        {
            if (currentConsumer == consumer)
            {
                Pop();
            } else
            {
                activeConsumers.Remove(consumer);
            }
        }

        /// <summary>
        /// Replacing the top disables the old consumer and enables the new one with firstTime true.
        /// Replacing a lower entry calls neither method, so the new consumer gets no call until it
        /// is uncovered.
        /// </summary>
        public void SwitchTop(IInputConsumer old, IInputConsumer newInput)
        {
            if(old == null)
            { 
                Push(newInput);
                return;
            }
            for(int i = 0; i < activeConsumers.Count; i++)
            {
                if(activeConsumers[i]== old)
                {
                    if(i +1 == activeConsumers.Count) // if last active
                    {
                        activeConsumers[i].InputDisable();
                        activeConsumers[i] = newInput;
                        currentConsumer = newInput;
                        newInput.InputEnable(true);
                    } else { 
                        activeConsumers[i] = newInput;
                    }
                    return;
                }
            }

            // found nothing push new input
            Push(newInput);
        }

        /// <summary>
        /// A consumer already on top is left as it is. One lower in the stack is removed and pushed
        /// again, which disables the current top and calls InputEnable(true) on the moved consumer.
        /// </summary>
        public void MoveToTopOrAdd(IInputConsumer consumer)
        {
            int index = activeConsumers.IndexOf(consumer);
            if (index >= 0)
            {
                if (index + 1 != activeConsumers.Count)
                {
                    activeConsumers.RemoveAt(index);
                    Push(consumer);
                }
            } else
            {
                Push(consumer);
            }

        }


        void Update()
        {
        }

        /// <summary>
        /// Get the current active window,
        /// If none return null
        /// </summary>
        /// <returns></returns>
        public IInputConsumer getCurrentMenu()
        {
            // Returns the list top.
            if (activeConsumers.Count > 0)
                return activeConsumers[activeConsumers.Count - 1];
            return null;
        }

        /// <summary>
        /// Logs the stack from the bottom (index 0) to the top.
        /// </summary>
        public void DebugListMenus()
        {
            for (int i = 0; i < activeConsumers.Count; i++)
            {
                Debug.Log(string.Format("Open Menu: {0} {1}", i, activeConsumers[i].GetId()));
            }
        }
    }

}
