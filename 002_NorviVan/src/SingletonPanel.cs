using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Marker type; SingletonPanelManager looks panels up by their concrete subclass.
/// </summary>
public class SingletonPanel : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
