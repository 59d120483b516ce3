/*
 * Raises closeRequest on a right click that reaches this handler, or on a click whose raycast hit
 * this object itself rather than a child.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;

using UnityEngine;

public class MenuMouseCloser : MonoBehaviour, IPointerClickHandler 
{

	public UnityEvent closeRequest;
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.pointerCurrentRaycast.gameObject == gameObject ||
		    eventData.button == PointerEventData.InputButton.Right)
		{
			
			if (closeRequest != null)
			{
				closeRequest.Invoke();
			}
		}
		
	}
}
