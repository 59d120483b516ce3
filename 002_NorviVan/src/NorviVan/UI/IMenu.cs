/*
 * Menu contract with overlay and window access, visibility, open, close and toggle, and open and
 * close events; every menu is also an input consumer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace NorviVan.UI {

    public interface IMenu : InputFocusManager.IInputConsumer{
        GameObject Overlay();
        GameObject Window();
        void SetVisible(bool show);
        void Open();
        void Close();
        void Toggle();
        UnityEvent OnOpen { get; }
        UnityEvent OnClose { get; }
    }
}
