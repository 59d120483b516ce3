using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Selector : MonoBehaviour
{
	public RectTransform leftArrow;
	public RectTransform rightArrow;
	public Image centerImage;
	public float borderAdjustment;
	public bool fitToElement;



	/// <summary>
	/// Sets the correct positions of the arrows and middle rectangle to fit current selected item
	/// </summary>
	public void Adjust(float w, GameObject actualParent)
	{
		//Adjusting arrows based on current text width
		if (leftArrow != null)
			leftArrow.localPosition = new Vector3(-w / 2 - 48, leftArrow.localPosition.y);
		
		if (rightArrow != null)
			rightArrow.localPosition = new Vector3(w / 2 + 48, rightArrow.localPosition.y);

		//Adjusting rectangle to be a little larger than the selected element
		if (fitToElement && actualParent.transform.parent is RectTransform)
		{
			RectTransform t = actualParent.transform as RectTransform;

			(transform as RectTransform).sizeDelta = t.sizeDelta + new Vector2(borderAdjustment, borderAdjustment);
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
