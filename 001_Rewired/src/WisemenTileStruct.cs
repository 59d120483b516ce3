/*
 * Wisemen tile that holds a stock of goods, a gold price list and position data: a centre, two
 * radii and an angle. Refresh restocks the goods once at construction and again on the day that
 * equals refreshDay, and the gold prices sit in COSTS. Save and Load write and read the container,
 * refresh day, money and the five position floats in one order that must stay matched.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WisemenTileStruct : IslandTileStruct
{
	public new const string buildingType = WISEMEN_IDENTIFICATOR;
	public ResourceContainer ownedItems;
	public int refreshDay;

	public const int CONTAINER_SIZE = 6;

	Dictionary<string, int> priceTable;

	public int moneyleft = 9999;

	public float centerPosX;
	public float centerPosY;

	public float rotationRadiusX;
	public float rotationRadiusY;

	public float angle = 0.0f;
	public const float ANGLE_SPEED_MIN = 10.0f;
	public const float ANGLE_SPEED_MAX = 20.0f;

	private const int MIN_ITEMS_FOR_TRADE = 3;
	private const int MAX_ITEMS_FOR_TRADE = 5;

	private const int MAX_POSSIBLE_TAX = 25;
	private const int MIN_POSSIBLE_TAX = 15;

	public struct ItemSaleRecord
	{
		public string key;
		public int priceIndex;
	}

	/// <summary>
	/// This list is static, so every instance shares one list.
	/// </summary>
	public static List<string> remainingItemsToSell = new List<string>();

	/// <summary>
	/// Gold cost for each item: medicine 200, gem 75, brick 150, lumber 60.
	/// </summary>
	public static readonly Dictionary<string, ResourceCostHint.ResourceCostRecord[]> COSTS = new Dictionary<string, ResourceCostHint.ResourceCostRecord[]>()
	{
		{ "res_medicine", new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(200, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },

		{ "res_gem", new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(75, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },

		{ "res_brick", new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(150, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },

		{ "res_lumber", new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(60, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },
	};

	public WisemenTileStruct() : base()
	{
	}

	public WisemenTileStruct(string _buildingType, int _buildingLevel, int _islandId, ResourceContainer _container, int _refreshDay, Vector2 center, Vector2 rotationRadius) : base(_buildingType, _buildingLevel, _islandId, 0)
	{
		this.ownedItems = _container;
		this.refreshDay = _refreshDay;
		// The int overload of Random.Range excludes its upper bound, so the angle is a whole
		// number from 0 to 359.
		this.angle = Random.Range(0, 360);
		this.centerPosX = center.x;
		this.centerPosY = center.y;

		this.rotationRadiusX = rotationRadius.x;
		this.rotationRadiusY = rotationRadius.y;

		// ownedItems must already hold the passed container, because Refresh clears and fills it.
		Refresh();
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		ownedItems = new ResourceContainer(reader, saveVer);
		refreshDay = reader.ReadInt32();
		moneyleft = reader.ReadInt32();

		centerPosX = reader.ReadSingle();
		centerPosY = reader.ReadSingle();
		rotationRadiusX = reader.ReadSingle();
		rotationRadiusY = reader.ReadSingle();
		angle = reader.ReadSingle();
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		ownedItems.Save(writer);
		writer.Write(refreshDay);
		writer.Write(moneyleft);

		writer.Write(centerPosX);
		writer.Write(centerPosY);
		writer.Write(rotationRadiusX);
		writer.Write(rotationRadiusY);
		writer.Write(angle);
	}

	public void Refresh(float extra = 0.0f, bool capital = false)
	{
		// Clearing first means each refresh replaces the stock instead of adding to it: 5
		// medicine, 5 gems, 6 bricks and 20 lumber.
		ownedItems.Clear();
		ownedItems.Add("res_medicine", 5, ResourceLoader.GetMaxStackSize("res_medicine"));
		// The stack size is looked up under the same id the item is added as.
		ownedItems.Add("res_gem", 5, ResourceLoader.GetMaxStackSize("res_gem"));
		ownedItems.Add("res_brick", 6, ResourceLoader.GetMaxStackSize("res_brick"));
		ownedItems.Add("res_lumber", 20, ResourceLoader.GetMaxStackSize("res_lumber"));
	}

	public override void NewDay(int dayNum)
	{
		// Restocks only on the exact day that equals refreshDay; this method does not move
		// refreshDay on.
		if (dayNum == refreshDay)
		{			
			// The value passed is 1 plus the captain's upgrade-efficiency skill percentage.
			Refresh(1.0f + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects());

			// The map warning is sent only when this island is marked visited.
			if (Profile.getInstance().activeSession.currentMap.islands[islandId].visited)
			{
				SendMapMessage(TranslationHandler.Translate("new_stock_map_warning"));
			}			
		}				
	}
}
