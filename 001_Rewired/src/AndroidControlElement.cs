/*
 * Hides its own game object as soon as the component wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidControlElement : MonoBehaviour {
    void Awake() {
        gameObject.SetActive(false);
    }
    void Start () {
		
	}
	
	void Update () {
		
	}
}
