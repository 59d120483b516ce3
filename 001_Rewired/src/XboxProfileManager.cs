/*
 * Deactivates its own GameObject as soon as Awake runs.
 */
using UnityEngine;

public class XboxProfileManager : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);        
    }
}
