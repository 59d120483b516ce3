using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Rows of selectables walked with the gamepad: the stick moves the selection (x along a row, y
/// across rows), confirm presses the selected element, and the indicator follows the selection.
/// Only enabled while it is the top menu of the MenuManager.
/// </summary>
public class GamepadMultiRowMenu : MonoBehaviour, MenuManager.Menu
{
    [System.Serializable]
    public class Row
    {
        public List<Selectable> elements = new List<Selectable>();
    }

    public Row[] rows = new Row[0];
    public RectTransform selectionIndicator;
    public bool interactable;
    public Player inputHandler;

    int x, y;
    bool axisHeld;
    // Interactable when the last frame ended: a menu made interactable during a frame takes its
    // confirm press from the next frame on, not the press that opened it.
    bool wasInteractable;

    const float AXIS_THRESHOLD = 0.5f;

    void Awake()
    {
        inputHandler = ReInput.players.GetPlayer(0);
        // Buttons placed in the scene get their grid position here; added ones get it in Add.
        for (int j = 0; j < rows.Length; j++)
        {
            for (int i = 0; i < rows[j].elements.Count; i++)
            {
                Bind(rows[j].elements[i], i, j);
            }
        }
    }

    void Bind(Selectable element, int i, int j)
    {
        MultirowMenuButton button = element.GetComponent<MultirowMenuButton>();
        if (button != null)
        {
            button.menu = this;
            button.x = i;
            button.y = j;
        }
    }

    void Update()
    {
        if (!interactable || rows.Length == 0)
        {
            return;
        }
        float h = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        float v = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        int dx = h > AXIS_THRESHOLD ? 1 : (h < -AXIS_THRESHOLD ? -1 : 0);
        int dy = v > AXIS_THRESHOLD ? -1 : (v < -AXIS_THRESHOLD ? 1 : 0);
        // One step per push: the stick has to return to the centre before the next move.
        if ((dx != 0 || dy != 0) && !axisHeld)
        {
            Slider slider = GetSelected() as Slider;
            if (slider != null && dx != 0)
            {
                slider.value += dx * slider.maxValue / 10f;
            }
            else
            {
                Select(x + dx, y + dy);
            }
        }
        axisHeld = dx != 0 || dy != 0;
        if (wasInteractable && inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()))
        {
            Press();
        }
    }

    void LateUpdate()
    {
        wasInteractable = interactable;
    }

    Selectable GetSelected()
    {
        if (y < rows.Length && x < rows[y].elements.Count)
        {
            return rows[y].elements[x];
        }
        return null;
    }

    /// <summary>
    /// Selects the element nearest to (newX, newY), skipping empty rows in the direction moved.
    /// </summary>
    internal void Select(int newX, int newY)
    {
        if (rows.Length == 0)
        {
            return;
        }
        int step = newY < y ? -1 : 1;
        newY = Mathf.Clamp(newY, 0, rows.Length - 1);
        while (rows[newY].elements.Count == 0 && newY + step >= 0 && newY + step < rows.Length)
        {
            newY += step;
        }
        if (rows[newY].elements.Count == 0)
        {
            return;
        }
        y = newY;
        x = Mathf.Clamp(newX, 0, rows[y].elements.Count - 1);
        RefreshIndicator();
    }

    void Press()
    {
        Selectable selected = GetSelected();
        if (selected == null)
        {
            return;
        }
        Button button = selected as Button;
        if (button != null)
        {
            button.onClick.Invoke();
        }
        Toggle toggle = selected as Toggle;
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
        }
        MultirowMenuButton multirowButton = selected.GetComponent<MultirowMenuButton>();
        if (multirowButton != null && multirowButton.buttonPressed != null)
        {
            multirowButton.buttonPressed(x, y);
        }
    }

    public void Add(Selectable button, int row)
    {
        if (row >= rows.Length)
        {
            Row[] grown = new Row[row + 1];
            for (int i = 0; i < grown.Length; i++)
            {
                grown[i] = i < rows.Length ? rows[i] : new Row();
            }
            rows = grown;
        }
        rows[row].elements.Add(button);
        Bind(button, rows[row].elements.Count - 1, row);
    }

    /// <summary>
    /// Empties all rows; returnToPool also gives the elements back to the pool, and resetSelection
    /// moves the selection to the first element.
    /// </summary>
    public void ClearButtons(bool returnToPool = false, bool resetSelection = false)
    {
        if (returnToPool)
        {
            for (int j = 0; j < rows.Length; j++)
            {
                for (int i = 0; i < rows[j].elements.Count; i++)
                {
                    IxnenexPoolManager.Return(rows[j].elements[i].gameObject);
                }
            }
        }
        rows = new Row[0];
        if (resetSelection)
        {
            x = 0;
            y = 0;
        }
    }

    public GameObject GetButtonObject(int x, int y)
    {
        return rows[y].elements[x].gameObject;
    }

    public int GetYIndex()
    {
        return y;
    }

    public void SetX(int newX)
    {
        Select(newX, y);
    }

    /// <summary>
    /// Selects the current element again, as the rows may have changed: the UI selection moves to
    /// it, the indicator follows and the element's hover is reported.
    /// </summary>
    public void RefreshIndicator()
    {
        if (rows.Length == 0)
        {
            return;
        }
        y = Mathf.Clamp(y, 0, rows.Length - 1);
        if (rows[y].elements.Count == 0)
        {
            return;
        }
        x = Mathf.Clamp(x, 0, rows[y].elements.Count - 1);
        Selectable selected = rows[y].elements[x];
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(selected.gameObject);
        }
        RepositionIndicator();
        MultirowMenuButton multirowButton = selected.GetComponent<MultirowMenuButton>();
        if (multirowButton != null && multirowButton.buttonHovered != null)
        {
            multirowButton.buttonHovered(x, y);
        }
    }

    public void RepositionIndicator()
    {
        Selectable selected = GetSelected();
        if (selected != null)
        {
            selectionIndicator.position = selected.transform.position;
        }
    }

    /// <summary>
    /// Scrolls the list so the selected row stays in view, in proportion to its place among the
    /// rows.
    /// </summary>
    public void ScrollwithButtonPress(ScrollRect scrollRect, RectTransform content)
    {
        if (rows.Length > 1)
        {
            scrollRect.normalizedPosition = new Vector2(0f, 1f - (float)y / (rows.Length - 1));
        }
    }

    public string GetId()
    {
        return gameObject.name;
    }

    public void MenuEnable(bool reopening)
    {
        interactable = true;
    }

    public void MenuDisable(bool minimizing)
    {
        interactable = false;
    }

    public void SetInteractable(bool isInteractable)
    {
        interactable = isInteractable;
    }
}
