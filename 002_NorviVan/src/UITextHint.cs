/*
 * Shows a text tooltip with this component's name and description, replacing any active hint.
 */
using UnityEngine;

public class UITextHint : UIHintBase
{
    public string tooltipName;
    public string tooltipDesc;

    public override GameObject ShowHint()
    {
        return hint = TooltipEngine.current.ShowTextHint(this, transform as RectTransform, true);
    }
}
