/*
 * Fills a bank tooltip's texts; a negative gold amount turns the gold text red and is shown
 * without its minus sign.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BankInfoDisplay : MonoBehaviour {

    public TextMeshProUGUI header, subheader, goldValue;
	
	public void Init(string _header, string _subheader, int goldAmount)
    {
        header.text = _header;
        subheader.text = _subheader;
        if(goldAmount < 0)
        {
            goldValue.color = new Color32(192, 0, 0, 255);
        }
        goldValue.text = Mathf.Abs(goldAmount) + "";
    }

}
