/*
 * Picks a random hat sprite at Awake, or no hat with probability noHatChance unless alwaysHasAHat
 * is set. possibleSprites must be non-empty whenever a hat is picked.
 */
using UnityEngine;

public class Hat : MonoBehaviour {

	public SpriteRenderer sr;
	public Sprite[] possibleSprites;
	public float noHatChance = 0.25f;
	public bool alwaysHasAHat = false;

	// Use this for initialization
	void Awake () 
	{
		sr = GetComponent<SpriteRenderer>();

		if(!alwaysHasAHat)
		{
			if(Random.Range(0f, 1f) > noHatChance)
			{
				sr.sprite = possibleSprites[Random.Range(0, possibleSprites.Length)];
			}
			else
			{
				sr.sprite = null;
			}
		}
		else
		{
			sr.sprite = possibleSprites[Random.Range(0, possibleSprites.Length)];
		}
		
	}

	public void SetDrawOrder(int order, int sortingLayerID)
	{
		// Fetches the renderer here too, in case this runs before Awake.
		if(sr == null)
		{
			sr = GetComponent<SpriteRenderer>();
		}

		sr.sortingOrder = order;
		sr.sortingLayerID = sortingLayerID;
	}
}
