/*
 * Holds a profile name label, a gamepad menu reference and a private index, and has no methods.
 */
using TMPro;
using UnityEngine;

public class XBoxProfileSelection : MonoBehaviour
{
    public TextMeshProUGUI profileName;
    int activeIdx;
    public GamepadMultiRowMenu targetMenu;
    
}
