/*
 * Keeps a stack of open menus and opens and closes them through a static current manager. Menus
 * are pushed on open and popped only from the top. Each push or pop changes visibility, updates
 * InputFocusManager, sends a MenuEvent to IMenuEventHandler components on the menu's GameObject,
 * and invokes the menu's own open or close callback. The overlay helpers slide the menu window in
 * or out with DOTween around that push and pop. Every IMenu passed in must be a MonoBehaviour,
 * since events are sent to its GameObject.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace NorviVan.UI {
    public class MenuEvent : UnityEngine.EventSystems.BaseEventData
    {
        public IMenu menu;
        public Type type;

        public enum Type
        {
            Opened,
            /// <summary>
            /// Open is an alias for Opened, so both compare equal.
            /// </summary>
            Open = Opened,
            Closed
        }

        /// <summary>
        /// The base is given no event system, because these events are delivered directly through
        /// ExecuteEvents.
        /// </summary>
        public MenuEvent(IMenu menu, Type type): base(null) {
            this.menu = menu;
            this.type = type;
        }
    }

    public class MenuManager : MonoBehaviour
    {
        public bool destroyDuplicates = false;
        public static MenuManager currentManager;

        private List<IMenu> activeMenus = new List<IMenu>();
        public delegate void OnActionCallback();
        public GameObject initialMenu;

        /// <summary>
        /// The first manager to wake becomes current. With destroyDuplicates it survives scene
        /// loads, and later managers destroy their own GameObject. Without it, later managers stay
        /// alive, but the static helpers keep using the first.
        /// </summary>
        void Awake() {
            if (currentManager == null) {
                currentManager = this;
                if (destroyDuplicates) {
                    DontDestroyOnLoad(gameObject);
                }
            } else if (destroyDuplicates && currentManager != this) {
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start() {
            if (initialMenu != null) {
                var menu = initialMenu.GetComponent<IMenu>();
                if (menu != null) {
                    menu.Open();
                }
            }
        }

        /// <summary>
        /// Clears the static reference only if it points here, so a duplicate being destroyed
        /// doesn't unset the real manager.
        /// </summary>
        void OnDestroy() {
            if (currentManager == this) {
                currentManager = null;
            }
        }
        
        /// <summary>
        /// Without a current manager, both static helpers do nothing.
        /// </summary>
        public static void AttemptOpen(IMenu newActiveMenu, bool unique = false) {
            if (currentManager != null) {
                currentManager.Push(newActiveMenu, unique);
            }
        }

        public static void AttemptClose(IMenu activeMenu) {
            if (currentManager != null) {
                currentManager.Pop(activeMenu);
            }
        }

        private void SendMenuEvent(IMenu menu, MenuEvent.Type type) {
            ExecuteEvents.Execute<IMenuEventHandler>(((MonoBehaviour)menu).gameObject, new MenuEvent(menu, type), (o, e) => { o.OnMenuEvent((MenuEvent)e); });
        }

        private void Push(IMenu newActiveMenu, bool unique = false) {
            // Re-opening the top menu is ignored.
            if (activeMenus.Count > 0 && activeMenus[activeMenus.Count - 1] == newActiveMenu) return;

            // When unique, a menu already in the stack is only moved to the top, here and in input
            // focus. It isn't made visible again, and no Opened event or OnOpen is raised.
            if (unique && activeMenus.Contains(newActiveMenu)) {
                int index = activeMenus.IndexOf(newActiveMenu);
                activeMenus.RemoveAt(index);
                activeMenus.Add(newActiveMenu);
                InputFocusManager.currentManager.MoveToTopOrAdd(newActiveMenu);
            } else {
                // Otherwise the menu is pushed even if it is already lower in the stack, so it can
                // appear there twice.
                newActiveMenu.SetVisible(true);
                InputFocusManager.currentManager.Push(newActiveMenu);

                activeMenus.Add(newActiveMenu);
                SendMenuEvent(newActiveMenu, MenuEvent.Type.Opened);
                newActiveMenu.OnOpen.Invoke();
            }
        }

        private void Pop(IMenu activeMenu) {
            // Closing anything but the top menu is ignored. Menus must close in reverse order of
            // opening.
            if (activeMenus.Count > 0 && activeMenus[activeMenus.Count - 1] == activeMenu) {
                activeMenus.RemoveAt(activeMenus.Count - 1);
                // The menu is removed from the stack before its Closed event is sent. Handlers
                // that open another menu will push above whatever is now on top.
                SendMenuEvent(activeMenu, MenuEvent.Type.Closed);

                activeMenu.SetVisible(false);

                InputFocusManager.currentManager.Remove(activeMenu);
                activeMenu.OnClose.Invoke();
            }
        }

        // Update is called once per frame
        void Update() {}

        /// <summary>
        /// Slides to anchored (0,0) with the background faded.
        /// </summary>
        public static void OpenWithOverlay(IMenu activeMenu, Vector2 startPos, OnActionCallback openCallback) {
            OpenWithOverlay(activeMenu, startPos, openCallback, Vector2.zero, true);
        }

        public static void OpenWithOverlay(IMenu activeMenu, Vector2 startPos, OnActionCallback openCallback, Vector2 finalPos, bool fadeBg = true, bool unique = false) {
            var overlay = activeMenu.Overlay();
            if (overlay != null) {
                overlay.gameObject.SetActive(true);
                if (fadeBg) {
                    FadeUtil.FadeOutBg(overlay, 0.25f, 0.5f, 0, null);
                }
            }

            var window = activeMenu.Window();
            // Pushed with unique set before the slide starts, so a menu already open moves to the
            // top instead of being added again.
            AttemptOpen(activeMenu, true);
            (window.transform as RectTransform).anchoredPosition = startPos;
            (window.transform as RectTransform).DOAnchorPos(finalPos, 0.33f).SetEase(Ease.OutSine).OnComplete(() => { 
                if (openCallback != null) {
                    openCallback();
                }
            }).SetUpdate(true);
            
        }

        /// <summary>
        /// The background fade takes 75% of closeTime, so it finishes before the window has moved
        /// out.
        /// </summary>
        public static void CloseWithOverlay(IMenu activeMenu, Vector2 finalPos, OnActionCallback closeCallback, float closeTime = 0.33f, bool fadeBg = true, bool enableSound = true) {
            var menuOverlay = activeMenu.Overlay();
            var window = activeMenu.Window();
            if (menuOverlay != null && fadeBg) {
                FadeUtil.FadeOutBg(menuOverlay, closeTime * 0.75f, 0.0f, 0.5f, null);
            }

            // Input is disabled at the start. The pop happens only once the slide completes, so
            // the menu stays on the stack but unresponsive while it animates out.
            activeMenu.InputDisable();
            (window.transform as RectTransform).DOAnchorPos(finalPos, closeTime).SetEase(Ease.InSine).OnComplete(() => { 
                AttemptClose(activeMenu);                
                menuOverlay?.gameObject.SetActive(false);
                if (closeCallback != null) {
                    closeCallback();
                }
            }).SetUpdate(true);
        }

        public enum OpenEventKind {
            Show,
            Hide,
            Toggle
        }

        /// <summary>
        /// Maps a request kind onto the menu's own Open, Close or Toggle. Any other value does
        /// nothing.
        /// </summary>
        public static void ProcessOpenRequest(IMenu menu, OpenEventKind ev) {
            switch (ev)
            {
                case OpenEventKind.Show:
                    menu.Open();
                    break;
                case OpenEventKind.Hide:
                    menu.Close();
                    break;
                case OpenEventKind.Toggle:
                    menu.Toggle();
                    break;
            }
        }
    }
}
