/*
 * Writes a header and the gold amount as plain text into the refuel station panel.
 */
using UnityEngine;
using TMPro;

public class RefuelStationInfoDisplay : MonoBehaviour {

    public TextMeshProUGUI header, goldValue;

    public void Init(string _header, int goldAmount)
    {
        header.text = _header;
        goldValue.text = goldAmount + "";
    }

}
