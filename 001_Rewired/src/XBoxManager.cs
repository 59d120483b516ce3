using UnityEngine;

/// <summary>
/// Holds a reference to a toast panel; the class has no behaviour.
/// </summary>
public class XBoxManager : MonoBehaviour
{
    public ToastPanel xboxToastPanel;
}
