/*
 * Route-point actions for a ship: each one finds the target island in the active session's current
 * map and works on the first tile of a given type there. CaravanSell and CaravanBuy trade with a
 * trade-post tile. CaravanBazaarSell sells to a market tile's customers and shifts the session
 * economy. The store and take actions move cargo between the ship's main container and a storage
 * or mansion tile, and the rest trade bread, juice, wheat and water. Money goes through
 * session.resources and is mirrored on the tile with MakeMoney; the bool actions return true once
 * their point type's condition holds.
 */
using System;
using UnityEngine;

public static class CaravanActions
{
	/// <summary>
	/// Sells the route point's listed items to the island's trade post, capped by the post's
	/// remaining money, and credits the player net of tax. Returns false if the point was already
	/// handled this day; otherwise returns true for SELL_DONT_WAIT, or true only once none of the
	/// listed items remain in the hold.
	/// </summary>
	public static bool CaravanSell(int day, ShipData ship, ShipRoute.TradeRoutePoint trp, ShipRoute.PointType pointType)
	{
		// The per-day guard lets this be called repeatedly while the ship waits, but trade runs at
		// most once per day.
		if (day == trp.lastDayChecked)
			return false;
		trp.lastDayChecked = day;

		GameSession session = Profile.getInstance().activeSession;
		TradePostTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;

		int moneyDeposited = 0;
		// Taken once before the loop, so every item in this call uses the same ratio.
		float taxRatio = tile.getTaxRatio(Profile.getInstance().activeSession);
		foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
		{
			if (item == null) continue;

			int itemPrice = tile.getPrice(item.key);
			// Example: price 10 with 95 money left allows 9 items; integer division drops the
			// remainder.
			int maxItemsPossible = tile.moneyleft / itemPrice;

			// RemoveItem reports how many were actually taken, so a hold with fewer than the cap
			// sells only what it has.
			int removed = ship.mainShipContainer.RemoveItem(item.key, maxItemsPossible);
			if (removed > 0)
			{
				int baseMoney = removed * itemPrice;
				// Continuing the example with a tax ratio of 0.2: 9 items give 90 base money, and
				// 72 is taken from the post and credited to the player.
				tile.moneyleft -= Mathf.RoundToInt(baseMoney * (1 - taxRatio));
				moneyDeposited += Mathf.RoundToInt(baseMoney * (1 - taxRatio));
				session.resources.ChangeMoneyBy(Mathf.RoundToInt(baseMoney * (1 - taxRatio)));
			}
		}

		bool hasSome = false;
		// A second pass, after selling, decides whether to keep waiting: any listed item still in
		// the hold means the post ran out of money for it.
		foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
		{
			if (item != null && item.key != null && ship.mainShipContainer.hasItem(item.key))
			{
				hasSome = true;
				break;
			}
		}

		if (moneyDeposited != 0)
		{
			// Called once with the total of all items rather than once per item.
			tile.MakeMoney(moneyDeposited);
		}

		if (pointType == ShipRoute.PointType.SELL_DONT_WAIT)
			return true;
		else
			return hasSome == false;
	}

	public static bool CaravanBazaarSell(int day, ShipData ship, ShipRoute.RoutePoint trp)
	{
		// An empty hold returns true before the day guard, so it never waits even on an already
		// checked day.
		if(ship.mainShipContainer.IsEmpty())
		{
			return true;
		}

		if (day == trp.lastDayChecked)
		{
			return false;
		}

		trp.lastDayChecked = day;

		GameSession session = Profile.getInstance().activeSession;
		MarketTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_market") as MarketTileStruct;

		// Each customer of the day buys once, so the market's head count for the day caps the
		// number of sales.
		int dayCustomers = tile.GetPeopleAmountAt(day);

		int moneyDeposited = 0;
		for (int i = 0; i < dayCustomers; ++i)
		{
			// Get Sold To
			int soldAmount = UnityEngine.Random.Range(1, 3);
			// Random.Range with int arguments excludes the upper bound, so each customer asks for
			// 1 or 2 units of a randomly picked stack.
			ResourceContainer.StoredItem return_item = ship.mainShipContainer.RemoveAt(ship.mainShipContainer.GetRandomItemIndex(), soldAmount);

			// Price per unit is the resource's base bronze-coin price scaled by the bazaar demand
			// ratio and rounded. The total is then multiplied by one plus the captain's
			// market-price skill percentage.
			float demandRatio = session.economy.GetDemandRatio(return_item.key);
			int itemBasePrice = Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[return_item.key].basePriceBronzeCoins * demandRatio);
			moneyDeposited += Mathf.RoundToInt(return_item.amount * itemBasePrice * (1f + session.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects()));
			
			// Selling lowers the player's average-price record for the item and raises bazaar
			// supply, so later sales of the same key in this loop can fetch a lower demand ratio.
			Economy.ReduceItemAmount(session.economy.averagePricingTablePlayer, return_item.key, return_item.amount);
			session.economy.IncreaseSupply(return_item.key, return_item.amount);

			// Stops early when the hold runs dry, before the next customer picks from an empty
			// container.
			if (ship.mainShipContainer.IsEmpty())
			{
				break;
			}
		}

		if (moneyDeposited != 0)
		{

			// Player and tile are credited once with the summed takings after all customers.
			session.resources.ChangeMoneyBy(moneyDeposited);
			tile.MakeMoney(moneyDeposited);
		}

		// Returns true only when the hold is empty, so the point repeats on later days until
		// everything is sold.
		return ship.mainShipContainer.IsEmpty();
	}

	/// <summary>
	/// Unloads only the listed items, at most each listed amount, into the island's storage or,
	/// with no storage, its mansion. Whatever the target inventory refuses is put back on the ship,
	/// so cargo is never dropped.
	/// </summary>
	public static void CaravanStoreSpecific(ShipData ship, ShipRoute.TradeRoutePoint trp)
	{
		GameSession session = Profile.getInstance().activeSession;

		// Try store in storages
		IslandTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_storage");

		if (tile != null)
		{
			StorageTileStruct storage = tile as StorageTileStruct;
			foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
			{
				if (item == null) continue;
				if (item.amount <= 0) continue;

				int removed = ship.mainShipContainer.RemoveItem(item.key, item.amount);
				if (removed > 0)
				{
					ResourceContainer.AddRecord record = storage.inventory.Add(item.key, removed, ResourceLoader.GetMaxStackSize(item.key));
					// notAdded is the part the target inventory could not take; it goes back into
					// the ship's container.
					if (record.notAdded > 0)
						ship.mainShipContainer.Add(item.key, record.notAdded, ResourceLoader.GetMaxStackSize(item.key));
				}
			}
			// Returning here means the mansion is used only on islands without a storage tile.
			return;
		}

		// Try store in Mansion
		tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_mansion");

		if (tile != null)
		{
			MansionTileStruct mansion = tile as MansionTileStruct;
			foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
			{
				if (item == null) continue;
				if (item.amount <= 0) continue;

				int removed = ship.mainShipContainer.RemoveItem(item.key, item.amount);
				if (removed > 0)
				{
					ResourceContainer.AddRecord record = mansion.inventory.Add(item.key, removed, ResourceLoader.GetMaxStackSize(item.key));
					if (record.notAdded > 0)
						ship.mainShipContainer.Add(item.key, record.notAdded, ResourceLoader.GetMaxStackSize(item.key));
				}
			}
			return;
		}
	}

	/// <summary>
	/// Unloads the whole hold through MoveItemsIfPossible, again preferring storage over mansion;
	/// with neither, nothing happens.
	/// </summary>
	public static void CaravanStore(ShipData ship, ShipRoute.RoutePoint trp)
	{
		GameSession session = Profile.getInstance().activeSession;

		// Try store in storages
		IslandTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_storage");

		if (tile != null)
		{
			StorageTileStruct storage = tile as StorageTileStruct;
			ship.mainShipContainer.MoveItemsIfPossible(storage.inventory);
			return;
		}

		// Try store in Mansion
		tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_mansion");

		if (tile != null)
		{
			MansionTileStruct mansion = tile as MansionTileStruct;
			ship.mainShipContainer.MoveItemsIfPossible(mansion.inventory);
		}
	}

	/// <summary>
	/// Loads listed items from the island's storage into the hold. If the ship cannot take the
	/// removed amount, it is added back to storage. With no storage tile, only the point type
	/// decides the result.
	/// </summary>
	public static bool CaravanTake(ShipData ship, ShipRoute.TradeRoutePoint trp)
	{
		StorageTileStruct tile = Profile.getInstance().activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_storage") as StorageTileStruct;

		if (tile != null)
		{
			for (int i = 0; i < trp.resourcesInvolved.currentItems.Count; i++)
			{
				if (trp.resourcesInvolved.currentItems[i] != null)
				{
					string key = trp.resourcesInvolved.currentItems[i].key;
					int amountNeeded = trp.resourcesInvolved.currentItems[i].amount;
					// For LOAD_WAIT_FOR_X the request is topped up to the listed total. Example:
					// 10 listed with 4 on board asks for 6; a ship already at 10 asks for 0 and
					// skips.
					if (trp.pointType == ShipRoute.PointType.LOAD_WAIT_FOR_X)
					{
						amountNeeded = trp.resourcesInvolved.CountAmount(key) - ship.mainShipContainer.CountAmount(key);
					}

					if (amountNeeded > 0)
					{
						// The removed amount may be below the request when storage is short; only
						// that amount is offered to the ship.
						int amount = tile.inventory.RemoveItem(key, amountNeeded);
						int maxStackSize = ResourceLoader.GetMaxStackSize(key);
						if (ship.mainShipContainer.CanAddItem(key, amount, maxStackSize))
						{
							ship.mainShipContainer.Add(key, amount, maxStackSize);
						}
						else
						{
							// Maybe the boat is full. Try putting it back into the storage before it disappears in to the abeyss.
							tile.inventory.Add(key, amount, maxStackSize);
						}
					}
				}
			}
		}

		// LOAD and unknown types finish at once. LOAD_WAIT_FOR_X returns false until every listed
		// item is on board in at least its listed amount.
		switch (trp.pointType)
		{
			case ShipRoute.PointType.LOAD:
				return true;

			case ShipRoute.PointType.LOAD_WAIT_FOR_X:
				foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
				{
					if (item != null)
					{
						int amountInRoute = trp.resourcesInvolved.CountAmount(item.key);
						if (ship.mainShipContainer.CountAmount(item.key) < amountInRoute)
						{
							return false;
						}
					}
				}
				return true;

			default:
				return true;
		}
	}

	/// <summary>
	/// Lets the inn take bread and juice from the hold through ProvideBread and ProvideJuice. Each
	/// non-zero count is then passed to the tile's ProduceResource under that resource key.
	/// </summary>
	public static void CaravanSupplyInn(ShipData ship, ShipRoute.RoutePoint trp)
	{
		GameSession session = Profile.getInstance().activeSession;
		InnTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_inn") as InnTileStruct;

		int boughtBread = tile.ProvideBread(ship.mainShipContainer);
		int boughtJuice = tile.ProvideJuice(ship.mainShipContainer);

		if (boughtBread != 0)
		{
			tile.ProduceResource("res_bread", boughtBread);
		}

		if (boughtJuice != 0)
		{
			tile.ProduceResource("res_apple_juice", boughtJuice);
		}
	}

	/// <summary>
	/// Same pattern as the inn, with the shipwreck tile taking wheat.
	/// </summary>
	public static void CaravanSupplyChicken(ShipData ship, ShipRoute.RoutePoint trp)
	{
		GameSession session = Profile.getInstance().activeSession;
		ShipWreckChickenTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_shipwreck") as ShipWreckChickenTileStruct;

		int boughtWheat = tile.ProvideWheat(ship.mainShipContainer);
		if (boughtWheat != 0)
		{
			tile.ProduceResource("res_wheat", boughtWheat);
		}
	}

	/// <summary>
	/// Fills the ship's water from a water tower, limited by what the tower holds; with no tower, a
	/// lake tile fills the ship to its maximum at no cost.
	/// </summary>
	public static void CaravanTakeWater(ShipData ship, ShipRoute.RoutePoint trp)
	{
		
		GameSession session = Profile.getInstance().activeSession;

		WaterTowerTileStruct waterTower = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_watertower") as WaterTowerTileStruct;
		if (waterTower != null)
		{
			// Example: the ship needs 30 and the tower has 12, so 12 moves and the tower reaches
			// 0.
			int waterTaken =ship.getWaterNeeded();
			if (waterTower.waterLeft < waterTaken)
				waterTaken = (short)waterTower.waterLeft;
			waterTower.waterLeft -= waterTaken;
			ship.waterStored += waterTaken;
		}
		else
		{
			IslandTileStruct lake = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_lake_island");
			if (lake != null)
			{
				ship.waterStored = ship.getMaxWaterStored();
			}
		}
	}

	/// <summary>
	/// Pours ship water into a water tower up to the tower's free space. Example: max 100 with 70
	/// left is 30 free; a ship holding 18 delivers all 18.
	/// </summary>
	public static void CaravanDeliverWater(ShipData ship, ShipRoute.RoutePoint trp)
	{
		GameSession session = Profile.getInstance().activeSession;
		WaterTowerTileStruct waterTower = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_watertower") as WaterTowerTileStruct;
		if (waterTower != null)
		{
			int levelsAvailable = waterTower.getMaxWater() - waterTower.waterLeft;
			if (ship.waterStored < levelsAvailable)
				levelsAvailable = ship.waterStored;
			if (levelsAvailable != 0)
			{
				waterTower.waterLeft += levelsAvailable;
				ship.waterStored -= levelsAvailable;
			}
		}
	}
	/// <summary>
	/// Buys listed items from the trade post, limited by player gold, the post's stock and the
	/// target amount, and only if the whole batch fits in the hold. The player pays the price, the
	/// post's money goes down by the same total, and the post regains the sold amount through
	/// ProduceResource.
	/// </summary>
	public static bool CaravanBuy(ShipData ship, ShipRoute.TradeRoutePoint trp, ShipRoute.PointType purchaseType)
	{
		GameSession session = Profile.getInstance().activeSession;
		TradePostTileStruct tile = session.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;

		int moneyDeposited = 0;
		foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
		{
			if (item == null) continue;
			int maximumWanted = trp.resourcesInvolved.CountAmount(item.key);
			Debug.Log("Caravan: trying to buy " + item.key);
			int totalItemsForSale = tile.tileItems.CountAmount(item.key);
			if (totalItemsForSale > 0)
			{
				
				int itemPrice = tile.getPrice(item.key);

				// Gold decides how many units are affordable; example: 55 gold at price 10 allows
				// 5.
				int maxItemsPossibleToBuy = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / itemPrice;
				// BUY_UP_TO aims at the listed total minus what is on board; plain BUY caps the
				// post's stock at the listed amount.
				if (purchaseType == ShipRoute.PointType.BUY_UP_TO)
				{
					totalItemsForSale = maximumWanted - ship.mainShipContainer.CountAmount(item.key);
				}
				else if (totalItemsForSale > maximumWanted)
				{
					totalItemsForSale = maximumWanted;
				}

				// The final count is the smallest of affordability and the target; RemoveItem
				// below also caps it at real stock.
				if (maxItemsPossibleToBuy > totalItemsForSale)
					maxItemsPossibleToBuy = totalItemsForSale;

				if (maxItemsPossibleToBuy > 0)
				{
					int maxStackSize = ResourceLoader.GetMaxStackSize(item.key);
					// All or nothing per item: if the full count does not fit, this item is
					// skipped and no money changes hands.
					if (ship.mainShipContainer.CanAddItem(item.key, maxItemsPossibleToBuy, maxStackSize) == true)
					{
						totalItemsForSale = tile.tileItems.RemoveItem(item.key, maxItemsPossibleToBuy);
						if (totalItemsForSale < maxItemsPossibleToBuy)
						{
							maxItemsPossibleToBuy = totalItemsForSale;
						}

						// Money 
						session.resources.ChangeMoneyBy(-tile.getPrice(item.key) * maxItemsPossibleToBuy);
						// Price is read again after removal, and the same value is used for both
						// player debit and post total.
						moneyDeposited += tile.getPrice(item.key) * maxItemsPossibleToBuy;

						ship.mainShipContainer.Add(item.key, maxItemsPossibleToBuy, maxStackSize);

						tile.ProduceResource(item.key, maxItemsPossibleToBuy);
					}

					
				}
			}
		}
		if (moneyDeposited != 0)
		{
			// Negated so the post's MakeMoney total shrinks by what the player paid.
			tile.MakeMoney(-moneyDeposited);
		}
		// BUY returns true at once; BUY_UP_TO waits until every listed item reaches its listed
		// amount; any other type returns false.
		switch (purchaseType)
		{
			case ShipRoute.PointType.BUY:
				return true;

			case ShipRoute.PointType.BUY_UP_TO:
				foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
				{
					if (item != null)
					{
						int amountInRoute = trp.resourcesInvolved.CountAmount(item.key);
						if (ship.mainShipContainer.CountAmount(item.key) < amountInRoute)
						{
							return false;
						}
					}
				}
				return true;

			default:
				return false;
		}
	}
}
