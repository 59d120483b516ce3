/*
 * Shows a hint built from any prefab, placed by TooltipEngine and replacing any active hint;
 * without a prefab it returns null.
 */
using UnityEngine;

public class UIHint : UIHintBase
{
    public GameObject prefab;
    public override GameObject ShowHint()
    {
        if(!prefab) return null;

        GameObject hint = IxnenexPoolManager.Create(prefab, Vector3.zero, Quaternion.identity);

        return this.hint = TooltipEngine.current.ShowHint(hint, this, transform as RectTransform, true);
    }
}
