/*
 * Keeps one SwitchManager alive across scene loads. Any later copy destroys its own GameObject in
 * Awake.
 */
using UnityEngine;

public class SwitchManager : MonoBehaviour
{
    static SwitchManager s_instance;

    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        
    }
}
