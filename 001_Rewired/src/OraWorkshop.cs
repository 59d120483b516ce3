/*
 * Shows the built workshop sprite at Start when the linked tile is already built, or whenever
 * MarkAsBuilt is called.
 */
using UnityEngine;

public class OraWorkshop : MonoBehaviour {

	public SpriteRenderer sr;
	public BuildingInteractionIcon icon;
	public Sprite builtWorkshopSprite;

	void Start(){
		if(((OrasWorkshopTileStruct)icon.islandTile).isBuilt){
			MarkAsBuilt();
		}
	}

	public void MarkAsBuilt(){
		sr.sprite = builtWorkshopSprite;
	}
}
