/*
 * Water tower tile that stores water and returns a multiplier from getBonus. Each day with water
 * left marks it functional. It drains water only when the island has one of the listed gatherer
 * buildings.
 */
using System.IO;

public class WaterTowerTileStruct : IslandTileStruct
{
	public new const string buildingType = WATER_TOWER_IDENTIFICATOR;
	private bool functional = false;

	public int waterLeft = 0;

	// Amount of water the tower can hold
	public int getMaxWater()
	{
		// Level 0 holds 60, level 1 holds 2 × 120 = 240, and level 2 holds 3 × 180 = 540.
		return (buildingLevel + 1) * (60 + (buildingLevel * 60));
	}

	// Amount of water the tower depletes each day
	public int getWaterPerDay()
	{
		// Daily use is the square of level + 1: 1, 4 and 9 for levels 0 to 2.
		return (buildingLevel + 1) * (buildingLevel + 1);
	}

	public WaterTowerTileStruct() : base()
	{
	}

	public WaterTowerTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
	{
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		functional = reader.ReadBoolean();
		waterLeft = reader.ReadInt32();
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(functional);
		writer.Write(waterLeft);
	}

	public float getBonus()
	{
		if (functional)
		{
			// Level 0 gives 1.5 and level 1 gives 2.0.
			return 1.0f + ((buildingLevel + 1) * 0.5f);
		}

		return 1.0f;
	}

	public override void NewDay(int dayNum)
	{
		if (waterLeft > 0)
		{
			functional = true;

			IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[islandId];

			if (island.GetFirstTileWithType(SPICE_GATHERER_IDENTIFICATOR, false) != null ||
				island.GetFirstTileWithType(TEA_GATHERER_IDENTIFICATOR, false) != null ||
				island.GetFirstTileWithType(APPLE_GATHERER_IDENTIFICATOR, false) != null ||
				island.GetFirstTileWithType(SPICE_GATHERER_IDENTIFICATOR, false) != null
				)
			{
				// consume only if there is actually someone needing the water
				waterLeft -= getWaterPerDay();

				// Clamped so that a tower with less water than one day's use ends at 0, not below
				// it.
				if (waterLeft < 0)
				{
					waterLeft = 0;
				}
			}
		}
	}
}
