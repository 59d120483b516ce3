/*
 * Places pooled hint objects on a canvas beside the UI element they describe, tracking one
 * activeHint. ShowTextHint builds a text hint from a UITextHint, and ShowHint positions any hint.
 * For each axis it tries the preferred side of the parent, then the opposite side, and centers or
 * clamps the hint if both overflow the canvas. A hint that still covers the parent is then moved
 * above or below it, toward the side with more room.
 */
using NorviVan;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class TooltipEngine : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one UIHintBase subclasses use.
    /// </summary>
    public static TooltipEngine current;

    public GameObject tooltipHintPrefab;

    [HideInInspector]
    public GameObject activeHint;
    Canvas canvas;
    public void Awake()
    {
        current = this;
        canvas = GetComponent<Canvas>();
    }

    public void HideHint()
    {
        HideHint(activeHint);
    }
    public void HideHint(GameObject hint)
    {
        if (hint != null)
        {
            IxnenexPoolManager.Return(hint);
            // activeHint is cleared only when it matches, so hiding an older hint keeps the
            // current one tracked.
            if (hint == activeHint)
            {
                activeHint = null;
            }
        }
    }

    public GameObject ShowTextHint(UITextHint hintDescr, RectTransform parentElement, bool closePrevious)
    {
        // Without a prefab no hint is created and null is returned.
        if(!tooltipHintPrefab) return null;

        GameObject hint = IxnenexPoolManager.Create(tooltipHintPrefab, Vector3.zero, Quaternion.identity);

        hint.GetComponent<BasicHintDisplay>().SetData(hintDescr.tooltipName, hintDescr.tooltipDesc);

        ShowHint(hint, hintDescr, parentElement, closePrevious);

        return hint;
    }

    /// <summary>
    /// Calculates suggested hint position based on suggested sides.
    /// </summary>
    private static float CalcPreferredPos(UIHintBase.PreferredLocation preferredSide, float pWidth, float tooltipWidth, float offset)
    {
        float preferredPos = 0;

        switch (preferredSide)
        {
            case UIHintBase.PreferredLocation.Bellow:
                // Positions are offsets from the parent's start edge on one axis: Bellow ends the
                // tooltip at 0, Middle centers it on the parent, Above starts it at the parent's
                // end.
                preferredPos = -tooltipWidth;
                break;
            case UIHintBase.PreferredLocation.Middle:
                preferredPos = (pWidth - tooltipWidth) / 2;
                break;
            case UIHintBase.PreferredLocation.Above:
                preferredPos = pWidth;
                break;

        }

        // Spacing pushes the hint away by the enum's sign; e.g. parent 100, tooltip 40, offset 2
        // gives Above 102, Bellow -42, Middle 30.
        preferredPos += offset * (int)preferredSide;

        return preferredPos;
    }

    private static bool IsOutsideScreen(float pos, float size, float screenSize)
    {
        // Both canvas edges count: the hint must start at or after 0 and end at or before
        // screenSize.
        return pos < 0 || ((pos + size) > screenSize);
    }

    /// <summary>
    /// Checks if preferred position its actually inside the screen. Otherwise calculates the subsequent preferred position and check if it is inside the screen as well
    /// </summary>
    private static float PreferredPosInsideWindow(UIHintBase.PreferredLocation preferredSide, float pWidth, float parentOffset, float tooltipWidth, float offset, float screenSize)
    {
        float preferredPos = 0;

        preferredPos = CalcPreferredPos(preferredSide, pWidth, tooltipWidth, offset);
        
        if (IsOutsideScreen(parentOffset + preferredPos, tooltipWidth, screenSize))
        {
            // Negating the enum swaps Above and Bellow, while Middle stays Middle.
            preferredPos = CalcPreferredPos((UIHintBase.PreferredLocation)(-(int)preferredSide), pWidth, tooltipWidth, offset);
        }

        if (IsOutsideScreen(parentOffset + preferredPos, tooltipWidth, screenSize))
        {
            if(tooltipWidth > screenSize)
            {
                //tooltip is larger than the screen
                //just pick the middle
                preferredPos = -(tooltipWidth-screenSize)/2;
            }
            else
            {
                //Just clamp it to the screen, why not
                preferredPos = CalcPreferredPos(preferredSide, pWidth, tooltipWidth, offset);
                // Keeps parentOffset plus the position between 0 and screenSize minus
                // tooltipWidth; e.g. parentOffset 950, screen 1000, width 40 allows at most 10.
                preferredPos = Mathf.Clamp(preferredPos, -parentOffset, screenSize - tooltipWidth - parentOffset);
            }
        }

        return preferredPos;
    }

    public GameObject ShowHint(GameObject hint, UIHintBase hintOption, RectTransform parentElement, bool closePrevious)
    {
        if (closePrevious && activeHint != null)
        {
            HideHint();
        }

        // The new hint becomes active even when closePrevious is false, and the old one is then no
        // longer tracked.
        activeHint = hint;

        hint.SetActive(true);
        hint.transform.SetParent(canvas.transform);

        Vector3 spacingOffsets = hintOption.spacing;

        RectTransform hintTransform = hint.transform as RectTransform;

        Rect parentRect = parentElement.rect;
        Rect hintRect = hintTransform.rect;
        Rect canvasRect = (canvas.transform as RectTransform).rect;


        // World position of the parent rect's corner, used as the parent offset in the canvas-fit
        // checks.
        Vector3 pPos = parentRect.position + (Vector2)parentElement.position;

        spacingOffsets.x = PreferredPosInsideWindow(hintOption.preferredPositionX, parentRect.width, pPos.x, hintRect.width, hintOption.spacing.x, canvasRect.width);
        spacingOffsets.y = PreferredPosInsideWindow(hintOption.preferredPositionY, parentRect.height, pPos.y, hintRect.height, hintOption.spacing.y, canvasRect.height);

        // True when the hint overlaps the parent's span on that axis; both being true means the
        // hint covers the parent.
        bool outsideHorizontalX = (spacingOffsets.x < parentRect.width) && (spacingOffsets.x + hintRect.width > 0);
        bool outsideVerticalY = (spacingOffsets.y < parentRect.height) && (spacingOffsets.y + hintRect.height > 0);
        
        if(outsideVerticalY && outsideHorizontalX)
        {
            // When at least one axis has a side preference, an overlapping hint is moved
            // vertically to the side with more canvas room.
            if(hintOption.preferredPositionX != 0 || hintOption.preferredPositionY != 0)
            {
                // Compares room above the parent with room below it.
                if(canvasRect.height - pPos.y - parentRect.height > pPos.y)
                {
                    spacingOffsets.y = parentRect.height;
                }
                else
                {
                    spacingOffsets.y = -hintRect.height; // just align with the bottom

                }
            }
        }

        // Rect positions are pivot-relative, so this aligns the hint's corner with the parent's
        // corner even when their pivots differ.
        Vector3 eOffset = parentRect.position - hintRect.position;

        spacingOffsets += eOffset;

        hint.transform.position = parentElement.position + spacingOffsets;
        // Scale is reset after reparenting to the canvas.
        hint.transform.localScale = Vector3.one;

        return hint;
    }

}
