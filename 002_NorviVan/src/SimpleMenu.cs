/*
 * Makes a window a menu under MenuManager and the input focus system. Open and Close flip an
 * opened flag, so repeated calls are ignored. They then either run override events set in the
 * inspector or ask MenuManager to open or close the menu. InputEnable and InputDisable toggle
 * interaction and, with hideOnDisable, visibility. While input is enabled and keepFocus is on,
 * selection is pulled back into the menu every frame, and disabling the menu clears any selection
 * inside it.
 */
using NorviVan;
using NorviVan.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SimpleMenu: MonoBehaviour, IMenu, NorviVan.InputFocusManager.IInputConsumer, ICancelHandler, IPointerClickHandler
{
    public CanvasGroup canvasGroup;
    
    public GameObject overlay;
    public GameObject window;
    
    [SerializeField]
    private UnityEvent onOpen = new UnityEvent();

    [SerializeField]
    private UnityEvent onClose = new UnityEvent();

    public GameObject firstSelected;

    /// <summary>
    /// When set, SetVisible leaves activation to other code.
    /// </summary>
    public bool externalVisibilityControl;
    public bool hideOnDisable;
    /// <summary>
    /// Used only when it has listeners set in the inspector, since GetPersistentEventCount ignores
    /// listeners added from code.
    /// </summary>
    public UnityEvent openOverride;
    public UnityEvent closeOverride;

    public bool closeOnCancel = true;
    public bool keepFocus = true;
    
    private bool opened;
    private bool inputEnabled;
    
    public string GetId()
    {
        return gameObject.name;
    }
    
    public bool InputEnabled { get { return inputEnabled; } }
    public UnityEvent OnOpen { get { return onOpen; } }
    public UnityEvent OnClose { get { return onClose; } }

    void Awake()
	{
    }

    public void EarlyDisableInput()
    {
        if (canvasGroup != null)
        {
            canvasGroup.interactable = false;
        }

        inputEnabled = false;
    }
    
    public void InputDisable()
    {
        EarlyDisableInput();
        if (hideOnDisable)
        {
            SetVisible(false);
        }
    }

    public void InputEnable(bool firstTime)
    {
        inputEnabled = true;
        if (canvasGroup != null)
        {
            canvasGroup.interactable = true;
        }

        if (hideOnDisable)
        {
            SetVisible(true);
        }
        
        if (firstTime)
        { 
            if (firstSelected != null)
            {
                // Clearing first makes the next call select firstSelected anew even if it was
                // already selected, since the event system ignores selecting the current object.
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(firstSelected);
            }
        }
        else
        { 
            if (firstSelected != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(firstSelected);
            }
        }
    }

    public GameObject Overlay()
    {
        return overlay;
    }

    public void SetVisible(bool show)
    {
        if (!externalVisibilityControl)
        {
            gameObject.SetActive(show);
        }
    }

    public GameObject Window()
    {
        return window;
    }

    public void OnCancel(BaseEventData eventData)
    {
        if (closeOnCancel)
        {
            Close();
        }
    }

    public void Open()
    {
        if (opened)
        {
            return;
        }

        // Set before the override runs, so an override that calls Open again returns at once.
        opened = true;

        if (openOverride != null && openOverride.GetPersistentEventCount() > 0)
        {
            openOverride.Invoke();
            return;
        }
        MenuManager.AttemptOpen(this);
    }

    public void Close()
    {
        if (!opened)
        {
            return;
        }

        opened = false;
        
        if (closeOverride != null && closeOverride.GetPersistentEventCount() > 0)
        {
            closeOverride.Invoke();
            return;
        }
        MenuManager.AttemptClose(this);
    }

    public void Toggle()
    {
        if (opened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void SelectDefault()
    {
        if (firstSelected != null)
        {
            EventSystem.current.SetSelectedGameObject(firstSelected);
        }
        else
        {
            // Without firstSelected, the menu object itself takes selection.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    private void SelectDefaultOrCurrent()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        // IsChildOf is also true for the menu itself, so a selected menu object counts as inside.
        if (current != null && current.transform.IsChildOf(transform))
        {
            return;
        }
        
        SelectDefault();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (keepFocus)
        {
            SelectDefaultOrCurrent();
        }
    }

    void OnDisable()
    {
        // Walks up from the selected object. If this menu is that object or one of its ancestors,
        // selection is cleared so nothing disabled stays selected.
        Transform target = EventSystem.current?.currentSelectedGameObject?.transform;
        bool deselect = false;
        while (target != null)
        {
            if (target == transform)
            {
                deselect = true;
                break;
            }

            target = target.parent;
        }
        
        if (deselect)
        { 
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    void Update()
    {
        if (keepFocus && inputEnabled)
        {
            SelectDefaultOrCurrent();
        }
    }
}
