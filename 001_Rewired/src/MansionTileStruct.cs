/*
 * Holds a mansion's own resource container, a count of parts bought, and five layers of placed
 * tiles keyed by tile index. Save writes the inventory, then partsBought, then each layer as a
 * count followed by index and type pairs. Load reads them in the same order, but reads the layers
 * only for save version 12 or later. LevelUp raises partsBought and grows the inventory.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mansion tile struct. :O
/// </summary>
public class MansionTileStruct : IslandTileStruct {
    public new const string buildingType = MANSION_IDENTIFICATOR;
    /// <summary>
    /// Mini-storage for the mansion
    /// </summary>
    public ResourceContainer inventory;

	/// <summary>
	/// The layer tiles. Each layer has different objects.
	/// </summary>
	public Dictionary<int, int>[] layerTiles;

	/// <summary>
	/// The parts bought. number of the mansion level.
	/// </summary>
    public int partsBought = 3;

    public MansionTileStruct() : base() {
    }

	public enum MansionLayer {
		STRUCTURE_BASICS,
		STRUCTURE_DECORATIONS,
		STRUCTURE_FACADE,
		FACADE_COLUMNS,
		GROUND_DECOR,

		LAYER_AMOUNT
	}

	private void InitLayers() {
		// There is one dictionary per MansionLayer value before LAYER_AMOUNT, so adding a layer
		// changes how many layer blocks are written and read.
		layerTiles = new Dictionary<int, int>[(int)MansionLayer.LAYER_AMOUNT];
		for (int i = 0; i < (int)MansionLayer.LAYER_AMOUNT; i++) {
			layerTiles[i] = new Dictionary<int, int>();
		}
	}

    public MansionTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 0) {
        InitLayers();
        inventory = new ResourceContainer(16);
    }

    public override void Load(System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        inventory = new ResourceContainer(reader, saveVer);
        partsBought = reader.ReadInt32();
		InitLayers();
		if (saveVer >= 12) {
			for (int mansionLayer = 0; mansionLayer < layerTiles.Length; mansionLayer++) {
		        int mansionTileCount = reader.ReadInt32();
		        for (int i = 0; i < mansionTileCount; i++) {
		            int tileIndex = reader.ReadInt32();
		            int tileType = reader.ReadInt32();
					// Entries with type 0 are dropped, so they are not written back on the next
					// save. Dictionary.Add throws if an index repeats within a layer.
					if (tileType != 0) {
			            layerTiles[mansionLayer].Add(tileIndex, tileType);
					}
		        }
			}
		}
    }

    public override void Save(System.IO.BinaryWriter writer) {
        base.Save(writer);
        inventory.Save(writer);
        writer.Write(partsBought);
		for (int mansionLayer = 0; mansionLayer < layerTiles.Length; mansionLayer++) {
	        writer.Write(layerTiles[mansionLayer].Count);
	        foreach (KeyValuePair<int,int> pair in layerTiles[mansionLayer]) {
	            writer.Write(pair.Key);
	            writer.Write(pair.Value);
	        }
		}
    }

    public void LevelUp() {
        partsBought++;
        if (partsBought < 10) {
            // Going from the default 3 parts to 4 calls Expand(20), and going from 8 to 9 calls
            // Expand(40). Once partsBought reaches 10, the inventory no longer grows.
            inventory.Expand(4 + partsBought * 4);
        }
    }
}
