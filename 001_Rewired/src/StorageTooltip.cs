/*
 * Writes a header string and an extra-info string into the two text labels of a storage tooltip.
 */
using UnityEngine;
using TMPro;

public class StorageTooltip : MonoBehaviour
{
    public TextMeshProUGUI header, additionalInfo;

    public void Set(string _header, string _additionalInfo)
    {
        header.text = _header;
        additionalInfo.text = _additionalInfo;
    }
}
