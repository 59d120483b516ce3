/*
 * A walker that faces its direction of travel and carries at most one crate. Take parents the
 * crate to the human and draws it just above; TakeItem hands the crate back and clears it,
 * returning null if nothing was carried.
 */
using UnityEngine;

public class Human : MonoBehaviour {

	public class CarriedItem
	{
		public ResourceContainer.StoredItem itemData;
		public GameObject crateObject;
	}

	public CarriedItem carriedItem;
	float lastX;

	public CarriedItem TakeItem()
	{
		CarriedItem item = carriedItem;
		carriedItem = null;

		return item;
	}
	
	// Update is called once per frame
	public void Update () 
	{
		// Any frame without rightward movement, including standing still, flips the human and its
		// crate to face left.
		if(lastX < transform.position.x)
		{
			transform.localScale = Vector3.one;

			if(carriedItem != null)
			{
				carriedItem.crateObject.transform.localScale = new Vector3(1f, 1f);
			}
		}
		else
		{
			transform.localScale = new Vector3(-1f, 1f);

			if(carriedItem != null)
			{
				carriedItem.crateObject.transform.localScale = new Vector3(-1f, 1f);
			}
		}

		lastX = transform.position.x;
	}

	public void Take(CarriedItem _carriedItem)
	{
		carriedItem = _carriedItem;
		carriedItem.crateObject.transform.SetParent(transform);
		carriedItem.crateObject.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.gainSound, 0.95f, 1.05f, 0.25f);
	}

	public void SetDrawOrder(int drawOrder)
	{
		GetComponent<SpriteRenderer>().sortingOrder = drawOrder;

		Hat hat = GetComponentInChildren<Hat>();
		if(hat != null)
		{
			// The hat sits one sorting order above the body, on the same layer.
			hat.SetDrawOrder(drawOrder + 1, GetComponent<SpriteRenderer>().sortingLayerID);
		}
	}
}
