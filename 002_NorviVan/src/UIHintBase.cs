/*
 * Base for hints that follow hover and selection: pointer enter and select show the hint, pointer
 * exit and deselect hide it, so mouse and controller navigation both work. Subclasses create the
 * hint and store it in hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIHintBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// The values are signs that TooltipEngine relies on: negating one swaps Above and Bellow and
    /// keeps Middle.
    /// </summary>
    public enum PreferredLocation { Above = 1, Middle = 0, Bellow = -1 }

    public PreferredLocation preferredPositionX = PreferredLocation.Above;
    public PreferredLocation preferredPositionY = PreferredLocation.Bellow;

    /// <summary>
    /// Gap between the parent and the hint on each axis, applied in the direction of the preferred
    /// side.
    /// </summary>
    public Vector2 spacing = new Vector2(2, 2);

    protected GameObject hint;

    public abstract GameObject ShowHint();
    public void HideHint()
    {
        TooltipEngine.current.HideHint(hint);
        hint = null;
    }
    public void OnDeselect(BaseEventData eventData)
    {
        HideHint();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHint();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideHint();
    }

    public void OnSelect(BaseEventData eventData)
    {
        ShowHint();
    }
}
