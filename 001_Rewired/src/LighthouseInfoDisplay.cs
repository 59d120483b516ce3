/*
 * Shows a lighthouse header and, when costs are supplied, a restoration cost block below it,
 * resizing the panel to fit.
 */
using UnityEngine;
using TMPro;

public class LighthouseInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public ResourceCostDisplays rc;

    public void Init(string _header, ResourceCostHint.ResourceCostRecord[] costs)
    {
        header.text = _header;
        // A null cost list hides the cost block and shrinks the panel height to the header alone.
        if(costs == null)
        {
            rc.gameObject.SetActive(false);
            (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y);
            return;
        }
        rc.Init(TranslationHandler.Translate("restoration_cost"), costs);
        (rc.transform as RectTransform).anchoredPosition = new Vector2(0f, -(rc.transform as RectTransform).sizeDelta.y / 2f - 45f);
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y + (rc.transform as RectTransform).sizeDelta.y);
    }
}
