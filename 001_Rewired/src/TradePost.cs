/*
 * Holds the containers for the player's buying and selling exchanges, both built with 6. On Start
 * it looks up this building's TradePostTileStruct and shows the storage houses up to its
 * buildingLevel.
 */
using UnityEngine;

public class TradePost : MonoBehaviour {

	public ResourceContainer exchangeContainerPlayerBuying = new ResourceContainer(6);
	public ResourceContainer exchangeContainerPlayerSelling = new ResourceContainer(6);

	private BuildingCoordinateAdjuster adjuster;

	[HideInInspector] public TradePostTileStruct tile;

	public GameObject[] storageTiles;

	// Use this for initialization
	void Start () {
		adjuster = GetComponent<BuildingCoordinateAdjuster>();
		Profile profile = Profile.getInstance();

		tile = profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles[adjuster.tileId] as TradePostTileStruct;

		// 0-2, set visibility of appropriate storage houses
		for (int i = 0 ; i < storageTiles.Length; i ++) {
			// Indices up to buildingLevel stay visible: level 1 shows tiles 0 and 1 and hides tile
			// 2.
			if (i > tile.buildingLevel) {
				storageTiles[i].gameObject.SetActive(false);
			} else {
				storageTiles[i].gameObject.SetActive(true);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {}
}
