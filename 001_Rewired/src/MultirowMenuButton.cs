using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a button of a GamepadMultiRowMenu; the menu fills in the button's grid position and
/// reports presses and hovers, from the gamepad or the pointer, with that position.
/// </summary>
public class MultirowMenuButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    public delegate void OnGridAction(int x, int y);

    public OnGridAction buttonPressed;
    public OnGridAction buttonHovered;

    internal GamepadMultiRowMenu menu;
    internal int x, y;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (buttonPressed != null)
        {
            buttonPressed(x, y);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering moves the menu's selection here, which reports the hover.
        if (menu != null)
        {
            menu.Select(x, y);
        }
    }
}
