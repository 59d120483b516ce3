/*
 * Writes a header string and a body string into the two text labels of a hint panel.
 */
using UnityEngine;
using TMPro;

public class BasicHint : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI header;

    public void ShowHint(string _header, string _text)
    {
        header.text = _header;
        text.text = _text;
    }

    public void HideHint()
    {
    }
}
