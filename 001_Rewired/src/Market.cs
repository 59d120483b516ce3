/*
 * Runs a trading session at a market as phases stepped by Update. After StartTradePrep stores the
 * ship, crew renderer, path and callbacks, crew walkers carry stacks out of resourceContainer.
 * Once that container is empty and all walkers have returned, customers are spawned at intervals
 * on random out-and-back paths. When a customer reaches tradeWaypoint, CustomerVisiting may sell
 * it items from confirmedTradeContainer. crewInUse counts every walker that is out, and the
 * session ends, firing the finished callback, when no customers remain to send and none are out.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Market : MonoBehaviour
{
	/// <summary>
	/// The default value of status is ASSIGNING_ITEMS, a state Update ignores, so nothing moves
	/// until StartTradePrep sets PREPARING.
	/// </summary>
	public enum Status
	{
		ASSIGNING_ITEMS,	PREPARING,	TRADING,	DONE,
	}
	public delegate void OnTradePrepDone();
	
	
	public delegate void OnTradeFinished(Market market);
	public ResourceContainer resourceContainer;
	public ResourceContainer confirmedTradeContainer;	public int peopleAmount = 0;
	public Waypoint tradeWaypoint;
	private CrateStorage crateStorage;
	private PriceSetter.PriceSetting[] settings;
	private Market.Status status;
	/// <summary>
	/// Spawn timer shared by both phases: crew leave once it passes 0.2 s, customers once it passes
	/// 1.5 s.
	/// </summary>
	private float timeSinceLastCrewSent;
	/// <summary>
	/// Walkers currently out; each spawn increments it and ReturnCrew or ReturnCustomer decrements
	/// it when the walker reaches its last waypoint.
	/// </summary>
	private int crewInUse;
	private const float INTERVAL_BETWEEN_CREW_ASSIGNMENTS = 0.2f;
	private const float INTERVAL_BETWEEN_TRADER_ASSIGNMENTS = 1.5f;
	private OnTradePrepDone tradePrepDoneCallback;
	private OnTradeFinished tradeFinishedCallback;
	private CrewRenderer crewRenderer;
	private List<Waypoint> tradePrepPath;
	private ShipData unloadedShip;
	private WaypointPathHolder pathHolder;

	private void Awake()
	{
		this.resourceContainer = new ResourceContainer(8);
		this.confirmedTradeContainer = new ResourceContainer(8);
		this.settings = new PriceSetter.PriceSetting[8];
		for (int i = 0; i < this.settings.Length; i++)
		{
			this.settings[i].basePrice = 0;
		}
		// Needs a CrateStorage on the same GameObject; its relevantContainer is pointed at the
		// sale stock, and CustomerVisiting takes crates from it.
		this.crateStorage = base.GetComponent<CrateStorage>();
		this.crateStorage.relevantContainer = this.confirmedTradeContainer;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (this.status == Market.Status.PREPARING)
			this.arrangePreparations();
		else if(this.status == Market.Status.TRADING)
			this.arrangePurchasers();
	}

	public void OpenTradeContainer()
	{
	}

	/// <summary>
	/// The setting is stamped with the key of the item now in that slot, or an empty key if there
	/// is none, because GetSettingOf finds settings by key rather than by slot.
	/// </summary>
	public void SetPrice(int itemIndex, PriceSetter.PriceSetting ps)
	{
		this.settings[itemIndex] = ps;
		ResourceContainer.StoredItem itemAt = this.resourceContainer.GetItemAt(itemIndex);
		if (itemAt != null)
		{
			this.settings[itemIndex].key = itemAt.key;
		}
		else
		{
			this.settings[itemIndex].key = "";
		}
	}

	public void StartTradePrep(MarketTileStruct tile, ShipData ship, OnTradePrepDone _tradePrepCallback, OnTradeFinished _tradeFinishedCallback, CrewRenderer _crewRenderer, List<Waypoint> _crewPath)
	{
		this.peopleAmount = tile.GetPeopleAmountAt(Profile.getInstance().activeSession.timer.day);
		tradeFinishedCallback = _tradeFinishedCallback;
		status = Status.PREPARING;
		tradePrepDoneCallback = _tradePrepCallback;
		unloadedShip = ship;
		pathHolder = GetComponent<WaypointPathHolder>();
		tradePrepPath = _crewPath;
		crewRenderer = _crewRenderer;
	}

	public int GetPrice(int slotNum)
	{
		ResourceContainer.StoredItem itemAt = this.resourceContainer.GetItemAt(slotNum);
		if (itemAt != null)
		{
			string key = itemAt.key;
			return this.GetSettingOf(key).salePrice;
		}
		return 0;
	}

	private void arrangePreparations()
	{
		if (!this.resourceContainer.IsEmpty())
		{
			 // A crew member leaves only once the interval has passed and while fewer than the
			 // ship's crew are out, each carrying a whole stack. With 3 crew and 5 stacks, three
			 // leave about 0.2 s apart and the rest wait for returns.
			 if (this.timeSinceLastCrewSent > 0.2f && this.crewInUse < this.unloadedShip.crew)
			{
				this.timeSinceLastCrewSent = 0f;
				this.crewInUse++;
				ResourceContainer.StoredItem itemStackData = this.resourceContainer.RemoveNextItemFromStack(true);
				this.crewRenderer.CreateHuman(this.tradePrepPath, this.tradePrepPath[0].transform.position, itemStackData, new WaypointFollower.OnLastWaypointCallback(ReturnCrew));
			}
			else
			{
				this.timeSinceLastCrewSent += Time.deltaTime;
			}
		}
		else if(this.crewInUse == 0)
		{
			this.status = Status.TRADING;
			// Starting at exactly the interval, the first customer spawns a frame later, since the
			// check is strictly greater.
			this.timeSinceLastCrewSent = INTERVAL_BETWEEN_TRADER_ASSIGNMENTS;
			this.tradeWaypoint.reachWaypointCallback = new Waypoint.OnReached(this.CustomerVisiting);
			if (this.tradePrepDoneCallback != null)
			{
				this.tradePrepDoneCallback();
			}
		}
	}

	private void arrangePurchasers()
	{
		if (this.peopleAmount > 0)
		{
			// With no stock left, the remaining customers are dropped; CheckDoneTrade still waits
			// for walkers already out.
			if (this.confirmedTradeContainer.ItemAmount() == 0)
			{
				this.peopleAmount = 0;
				this.CheckDoneTrade();
				return;
			}
			if (this.timeSinceLastCrewSent > INTERVAL_BETWEEN_TRADER_ASSIGNMENTS)
			{
				this.peopleAmount--;
				List<Waypoint> randomTradePath = this.getRandomTradePath();

				this.crewRenderer.CreateCustomer(randomTradePath, randomTradePath[0].transform.position, new WaypointFollower.OnLastWaypointCallback(ReturnCustomer));
				this.crewInUse++;
				this.timeSinceLastCrewSent = 0f;
				return;
			}
			this.timeSinceLastCrewSent += Time.deltaTime;
		}
		else
		{
			this.CheckDoneTrade();
		}
	}

	public void ReturnCrew(GameObject crewMan)
	{
		this.crewInUse--;
		IxnenexPoolManager.Return(crewMan);
	}

	/// <summary>
	/// Pools any crate the customer carried, reparenting it to the market first, then the customer
	/// itself, and checks for completion since this may be the last walker.
	/// </summary>
	public void ReturnCustomer(GameObject customer)
	{
		Human.CarriedItem carriedItem = customer.GetComponent<Human>().TakeItem();
		if (carriedItem != null)
		{
			carriedItem.crateObject.transform.SetParent(base.transform);
			IxnenexPoolManager.Return(carriedItem.crateObject);
		}
		IxnenexPoolManager.Return(customer);
		this.crewInUse--;
		this.CheckDoneTrade();
	}

	public void CheckDoneTrade()
	{
		if (this.peopleAmount <= 0 && this.crewInUse <= 0)
		{
			this.status = Market.Status.DONE;
			this.tradeFinishedCallback(this);
		}
	}

	public List<Waypoint> getRandomTradePath()
	{
		List<Waypoint> list = new List<Waypoint>();
		// Random.Range with int bounds excludes the max, so each half is "npc1" or "npc2"; the
		// route is one path forward followed by a possibly different one reversed.
		list.AddRange(this.pathHolder.GetPath("npc" + UnityEngine.Random.Range(1, 3)).pathWaypoints);
		list.AddRange(this.pathHolder.GetPath("npc" + UnityEngine.Random.Range(1, 3)).getFlippedWaypoints());
		return list;
	}

	/// <summary>
	/// Linear search by key; when nothing matches, the first setting is returned.
	/// </summary>
	public PriceSetter.PriceSetting GetSettingOf(string key)
	{
		for (int i = 0; i < this.settings.Length; i++)
		{
			if (this.settings[i].key == key)
			{
				return this.settings[i];
			}
		}
		return this.settings[0];
	}

	public void CustomerVisiting(GameObject potentialCustomer)
	{
		Customer customer = potentialCustomer.GetComponent<Customer>();
		if (customer != null)
 		{
			// attemptedpurchase is set on the first visit, so later visits by the same customer do
			// nothing while it stays set.
			if (customer.attemptedpurchase == false)
			{
				customer.attemptedpurchase = true;
				int randomItemIndex =  this.confirmedTradeContainer.GetRandomItemIndex();
				if (randomItemIndex != -1)
				{
					IxnenexPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, customer.transform.position + new Vector3(0, 10), Quaternion.identity);
					customer.GetComponent<WaypointFollower>().HoldUp(Market.INTERVAL_BETWEEN_TRADER_ASSIGNMENTS);
					string key = this.confirmedTradeContainer.GetItemAt(randomItemIndex).key;
					PriceSetter.PriceSetting settingOf = this.GetSettingOf(key);
					// Success chance is the item's salePercentage plus the captain's
					// market-success skill bonus against a uniform roll; for example, 0.4 + 0.1
					// gives a 50% chance.
					if (UnityEngine.Random.Range(0f, 1f) < (settingOf.salePercentage + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MARKET_SUCCESS_PERCENTAGE_SKILL_ID].getPercentageBasedOnLevelEffects()))
					{
						int num = UnityEngine.Random.Range(1, 3);
						ResourceContainer.StoredItem item = this.confirmedTradeContainer.RemoveAt(randomItemIndex, num);
						Profile pInstance = Profile.getInstance();
						Economy.ReduceItemAmount(pInstance.activeSession.economy.averagePricingTablePlayer, key, num);
						pInstance.activeSession.economy.IncreaseSupply(key, num);
						
					
						customer.TriggerPurchase(1f, delegate()
						{
							if (item != null)
							{
								Human.CarriedItem carriedItem = new Human.CarriedItem();
								// A stored crate is reused only while storage holds more crates
								// than stock units remain; otherwise a new crate is pooled at the
								// customer.
								if (crateStorage.crates.Count > confirmedTradeContainer.ItemAmount())
									carriedItem.crateObject = crateStorage.TakeCrate();
								else
									carriedItem.crateObject = IxnenexPoolManager.Create(this.crewRenderer.cratePrefab, customer.transform.position, Quaternion.identity);
								carriedItem.itemData = item;
								carriedItem.crateObject.transform.position = customer.transform.position + new Vector3(0, 3.5f);
								customer.GetComponent<Human>().Take(carriedItem);
								EffectDirector.activeDirector.FlyUpCoins(potentialCustomer, EffectDirector.activeDirector.uiGoldPanel, 1, 1f);
								EffectDirector.activeDirector.CreateFlyingText("-" + item.amount, ResourceLoader.activeLoader.GetResource(item.key).icon, Camera.main.WorldToScreenPoint(customer.transform.position + new Vector3(0, -16)), fontSize: 2.0f, completed: delegate
								{
									// Money is credited when the flying text finishes: salePrice ×
									// amount × (1 + price skill), truncated; for example, 10 × 2 ×
									// 1.2 = 24.
									Profile.getInstance().activeSession.resources.ChangeMoneyBy((int)(settingOf.salePrice * item.amount * (1f + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects())));
								});
							}
						});
						return;
					}
					customer.TriggerCancel(1f);
				}
			}
		}
	}

}
