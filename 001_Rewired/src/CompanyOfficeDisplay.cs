/*
 * Copies three supplied strings into the company office panel's header, caravan and ship text
 * fields.
 */
using UnityEngine;
using TMPro;

public class CompanyOfficeDisplay : MonoBehaviour {

    public TextMeshProUGUI header, caravanAmount, unusedShips;

    public void Init(string _header, string _caravanAmount, string _unusedShips)
    {
        header.text = _header;
        caravanAmount.text = _caravanAmount;
        unusedShips.text = _unusedShips;
    }

}
