/*
 * Fills the inn tooltip with its header, bread and juice stock, and reputation text.
 */
using UnityEngine;
using TMPro;

public class InnInfoDisplay : MonoBehaviour
{

    public TextMeshProUGUI header, breadLeft, juiceLeft, reputation;

    public void Init(string _header, int juiceRemains, int breadRemains, string repString)
    {
        header.text = _header;
        // The localized format receives the remaining count followed by two fixed numbers. The
        // juice line below uses the same pattern.
        breadLeft.text = string.Format(TranslationHandler.Translate("inn_bread_left"), breadRemains, 20, 2);
        juiceLeft.text = string.Format(TranslationHandler.Translate("inn_juice_left"), juiceRemains, 20, 1);
        reputation.text = repString;
    }

}
