/*
 * Copies a hint's header and body strings into two TextMeshPro labels.
 */
using TMPro;
using UnityEngine;

public class BasicHintDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI text;

    public void SetData(string _header, string _text)
    {
        header.text = _header;
        this.text.text = _text;
    }
}
