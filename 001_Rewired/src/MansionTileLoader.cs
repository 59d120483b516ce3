using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Singleton that turns the inspector list of predefined tiles into per-layer lookup tables keyed
/// by the hash of the tile name.
/// </summary>
public class MansionTileLoader : SingletonTemplate<MansionTileLoader> {

	[System.Serializable]
	public class PredefinedTile{
		public string name;
		public Sprite icon;
		public MansionTileStruct.MansionLayer tileStage;
		public ResourceCostHint.ResourceCostRecord[] costs;
		public GameObject specialTilePrefab;
		public bool newLineAfter;
		public string requiredFlag = "";
		public bool leftSide = true; //For special tiles
		public string groupIdx = "";
	}

	public PredefinedTile[] preloadtiles;
	public Dictionary<int, MansionTileImage> structTileImages = new Dictionary<int, MansionTileImage>();
	public Dictionary<int, MansionTileImage> structureDecorTileImages = new Dictionary<int, MansionTileImage>();
	public Dictionary<int, MansionTileImage> facadeTileImages = new Dictionary<int, MansionTileImage>();
	public Dictionary<int, MansionTileImage> columnTileImages = new Dictionary<int, MansionTileImage>();
	public Dictionary<int, MansionTileImage> groundDecorImages = new Dictionary<int, MansionTileImage>();

	private void TryAdd(MansionTileImage tile, Dictionary<int, MansionTileImage> dict){
		// A duplicate name is logged and skipped, so the remaining tiles in Start still load.
		if(dict.ContainsKey(tile.name.GetHashCode())){
			Debug.LogError("Key exists: "+tile.name);
			return;
		}
		dict.Add(tile.name.GetHashCode(), tile);
	}

	void Start(){
		// Kept across scene loads, so the tables are filled once by this Start.
		GameObject.DontDestroyOnLoad(gameObject);
		GetComponent<CommandTerminal.Terminal>().enabled = false;
		// Declared outside the loop, so a tile whose stage matches no case is added to the
		// previous tile's table, or to null if it comes first.
		Dictionary<int, MansionTileImage> targetDict = null;
		//Going through tiles in order
		foreach(PredefinedTile p in preloadtiles){
			//Set which dictionary to modify
			switch(p.tileStage){
				case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
					targetDict = structTileImages;
				break;
				case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
					targetDict = structureDecorTileImages;
				break;
				case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
					targetDict = facadeTileImages;
				break;
				case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
					targetDict = columnTileImages;
				break;
				case MansionTileStruct.MansionLayer.GROUND_DECOR:
					targetDict = groundDecorImages;
				break;
			}
			//Actually add the tile
			TryAdd(new MansionTileImage(p.name, p.icon, p.costs, p.specialTilePrefab, p.leftSide, p.newLineAfter, p.groupIdx, p.requiredFlag), targetDict);
		}
	}

	/// <summary>
	/// Editor helper: gives every tile with no costs a default price of one brick item.
	/// </summary>
	public void AssignDefaultValues(){
		foreach(PredefinedTile p in preloadtiles){
			Debug.Log("Going through preload tile "+p.name+" stage ?"+p.tileStage);
			// A null costs array is logged as zero and handled by the check below.
			Debug.Log("Costs ?"+(p.costs == null ? 0 : p.costs.Length));
			if(p.costs == null || p.costs.Length == 0){
				p.costs = new ResourceCostHint.ResourceCostRecord[]{ new ResourceCostHint.ResourceCostRecord(1, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick") };
				Debug.Log("Assigned default value to "+p.name);
			}
		}
	}

	/// <summary>
	/// Wipes a tile's costs when the first record has a blank id, and only the first record is
	/// checked.
	/// </summary>
	public void ClearBadValues(){
		foreach(PredefinedTile p in preloadtiles){
			if(p.costs != null && p.costs.Length > 0){
				if(p.costs[0].id == null || p.costs[0].id.Trim() == ""){
					p.costs = new ResourceCostHint.ResourceCostRecord[0];
					Debug.Log("Cleared error costs of "+p.name);
				} else {
					Debug.Log("Skipping costs of "+p.name+" resource "+p.costs[0].id);
				}
			}
		}
	}

	/// <summary>
	/// Rewrites costs below 100 as item records, keeping amount and id; amounts of 100 or more keep
	/// their type.
	/// </summary>
	public void ChangeResourcesToItems(){
		foreach(PredefinedTile p in preloadtiles){
			if(p.costs != null && p.costs.Length > 0){
				for(int i = 0; i < p.costs.Length; i++){
					//If the amount is small, we can be sure its an item
					if(p.costs[i].amount < 100){
						p.costs[i] = new ResourceCostHint.ResourceCostRecord(p.costs[i].amount, ResourceCostHint.ResourceCostRecord.resType.item, p.costs[i].id);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills blank groups from the layer, e.g. STRUCTURE_FACADE gives "ixnenex_structure_facade".
	/// A null groupIdx throws on Trim.
	/// </summary>
	public void AssignDefaultGroups(){
		int tileCount = preloadtiles.Length;
		for(int i = 0; i < tileCount; i++){
			if(preloadtiles[i].groupIdx.Trim() == ""){
				preloadtiles[i].groupIdx = "ixnenex_"+preloadtiles[i].tileStage.ToString().ToLower(); 
			}
		}
	}

	/// <summary>
	/// Inserts "_alt" sub-definitions after each "stair" definition.
	/// </summary>
	public void ExpandTiles(){
		// The loop bound grows with each insertion, so the tail entries shifted by insertions are
		// still visited.
		int tileCount = preloadtiles.Length;
		for(int i = 0; i < tileCount; i++){
			if(preloadtiles[i].name.Contains("f_stairs_left_") || preloadtiles[i].name.Contains("f_stairs_right_")){
				if(!preloadtiles[i].name.Contains("alt")){
					// Grows by one, then shifts everything after i right so the new entry lands at
					// i+1. The next pass sees the "_alt" entry and skips it.
					System.Array.Resize(ref preloadtiles, preloadtiles.Length + 1);
					tileCount++;
					for(int j = preloadtiles.Length-1; j > i+1; j--){
						preloadtiles[j] = preloadtiles[j-1];
					}
					// The inserted entry carries only a name; the other fields keep their declared
					// defaults, and costs stays null.
					preloadtiles[i+1] = new PredefinedTile();
					preloadtiles[i+1].name = preloadtiles[i].name+"_alt";
				}
			}
		}
	}

}
