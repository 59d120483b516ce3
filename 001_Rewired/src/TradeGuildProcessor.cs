/*
 * Builds the interaction menu for a trade guild tile and prepares the guild task it offers. The
 * constructor checks canHaveQuest against the static tracker and the static proposedQuest. If that
 * passes, it records the current session and island, then dispatches on the tile biome (0 to 3) to
 * a generator. The generator picks a destination guild island and stores a quest in proposedQuest.
 * getBuildingOptions assembles the mailbox, story quest, guild task and donation options, and the
 * guild task callback shows whatever proposedQuest holds when it is clicked. Because the tracker
 * and proposedQuest are static, every instance shares them, so the last constructor that passed
 * the check decides the offered task.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TradeGuildProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
	//These are treated as global variables because we don't want people targeting the same trade post again and again when they ask for quests.
	private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

	/// <summary>
	/// Static and shared by all instances. Written only by the biome generators and read by
	/// OfferQuest. It stays null until a generator runs, and a tile whose biome is outside 0 to 3
	/// leaves it unchanged.
	/// </summary>
	public static QuestGenerator.Quest proposedQuest = null;
	/// <summary>
	/// Loaded from Resources by the first constructor that finds it null, then reused by every
	/// instance's getDescriptor.
	/// </summary>
	public static GameObject tradeGuildDescriptorPrefab = null;
	public int QUEST_FLAG_INDEX;

	/// <summary>
	/// Five iron ingots and five lumber, both item-type records. BuildMailbox uses this one array
	/// for both the affordability check and the purchase, and ExplainMailboxPurchase uses it for
	/// the hint, so editing it changes all three together.
	/// </summary>
	private static readonly ResourceCostHint.ResourceCostRecord[] mailboxCosts = new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot"), new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber") };

	/// <summary>
	/// Options are appended in a fixed order: mail or mailbox, then at most one story quest, then
	/// the guild task or its placeholder, then donation. Each option takes an icon, label, click
	/// callback, hover callback and two flags.
	/// </summary>
	public BuildingProcessor.BuildingOptionList getBuildingOptions() {
		BuildingProcessor.BuildingOptionList optionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("guild_welcome_header"), tile);
		Profile profileInstance = Profile.getInstance();

		if ((tile as TradeGuildTileStruct).hasMailbox) {
			// The lambda captures this lookup, so the mail received on click is the one found when
			// the menu was built, not a fresh query.
			Mail mailCheck = Profile.getInstance().activeSession.getNewMail();
			if (mailCheck != null) {
				optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("check_mail"), ()=> { MailChecker.ReceiveMail(mailCheck); }, null, false, false));
			}
        } else {
			// With a "mbx" quest active, the build option appears only on islands that quest
			// targets. With no such quest, it appears on any guild without a mailbox once flag "8"
			// is set.
			QuestGenerator.MultiLayerQuest mailQuest = profileInstance.activeSession.GetQuest("mbx");
			if (mailQuest != null) {
				if (mailQuest.IsQuestTarget(tile.islandId)) {
					optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("build_mailbox"), new BuildingProcessor.BuildingOption.Callback(BuildMailbox), new BuildingProcessor.BuildingOption.HoverCallback(ExplainMailboxPurchase), false, false));
				}
			} else if (Profile.getInstance().activeSession.hasFlag("8")) {
				optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("build_mailbox"), new BuildingProcessor.BuildingOption.Callback(BuildMailbox), new BuildingProcessor.BuildingOption.HoverCallback(ExplainMailboxPurchase), false, false));
			}
		}

		// The medicine quest takes precedence, so at most one story quest is listed. Both helpers
		// repeat the CanAddQuest check themselves, so they are also correct when called from
		// elsewhere.
		if (profileInstance.activeSession.CanAddQuest()) {
			if (MedicineQuestAvailable(tile, profileInstance)) {
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_4_name_menu"), new BuildingOption.Callback(OfferAshMedicineQuest), new BuildingOption.HoverCallback(AshMedicineExplanation), false, false));
            } 
			else if(SupplyChainQuestAvailable(tile, profileInstance)) {
                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_5_name_menu"), new BuildingOption.Callback(OfferAshSupplyQuest), new BuildingOption.HoverCallback(AshQuestExplanation), false, false));
            }
		}

		// The task is offered only if no quest is already tied to this island and tile pair and a
		// quest slot is free. Otherwise a placeholder with no callback and the first flag set
		// tells the player to finish their current quest.
		if (!profileInstance.activeSession.HasQuest(tile.islandId, tile.tileId) && profileInstance.activeSession.CanAddQuest()){
			optionList.options.Add(new BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("take_guild_task"), new BuildingOption.Callback(OfferQuest), null, false, false));
        } else {
			optionList.options.Add(new BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("complete_quest_first"), null, null, true, false));
		}

		// Donation is listed unconditionally, even on the early mailbox and quest paths above.
		optionList.options.Add(new BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("donate_goods"), new BuildingOption.Callback(DonateGoods), new BuildingOption.HoverCallback(ShowDonationHint), false, false));

		return optionList;
	}

	public void OfferQuest() {
		// The quest is shown inside the close callback, and proposedQuest is read at that moment,
		// so another processor constructed in between could change what appears.
		BuildingInteractionMenu.activeMenu.CloseMenu(() => LocalMapScene.instance.questWindow.Show(proposedQuest));
	}

	public void DonateGoods() {
		// Opens the donation screen with a newly constructed ResourceContainer(8), so each
		// donation starts from an empty container rather than any earlier one.
		BuildingInteractionMenu.activeMenu.CloseMenu(() => LocalMapScene.instance.OpenDonation(new ResourceContainer(8), 0));
	}

	public void ShowDonationHint() {
		// The character is hidden first, because the hint is anchored to the same menu container
		// and would otherwise share the space with it.
		BuildingInteractionMenu.activeMenu.HideCharacter();
		EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("donate_goods"), TranslationHandler.Translate("donate_goods_explanation"), true, new Vector2(0.0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0.0f), false);
	}

	public void OfferAshMedicineQuest() {
		// Unlike the guild task, this story quest is generated at click time from this tile's
		// island and tile ids rather than taken from proposedQuest.
		BuildingInteractionMenu.activeMenu.CloseMenu(()=>LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateAshMedicineQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession)));
    }

	public void AshMedicineExplanation() {
		BuildingInteractionMenu.activeMenu.ShowCharacter("ash", TranslationHandler.Translate("quest_4_intro_menu"));
    }

	public void OfferAshSupplyQuest() {
		BuildingInteractionMenu.activeMenu.CloseMenu(()=>LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateAshIslandBuyQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession)));
    }

	public void AshQuestExplanation() {
		BuildingInteractionMenu.activeMenu.ShowCharacter("ash", TranslationHandler.Translate("quest_5_intro_menu"));
    }

	public void ShowActiveQuestInfo() {

    }

	public GameObject getDescriptor() {
		// Takes a pooled instance of the prefab and sets the first TextMeshProUGUI found in its
		// children to the translated guild label.
		GameObject descriptor = IxnenexPoolManager.Create(tradeGuildDescriptorPrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_tradeguild");
		return descriptor;
	}

	/// <summary>
	/// Destination search widens in three steps until at least two candidates exist. First come
	/// unvisited guild islands in this tile's biome, measured from the ship position, then all
	/// guild islands in the biome, then guild islands of any biome (-1). The pick is uniform and
	/// may land on this tile's own island.
	/// </summary>
	void GenerateRedBiomeQuests(IslandTileStruct relatedStruct) {
		GameMap map = Profile.getInstance().activeSession.currentMap;
		int sameIslandId = relatedStruct.islandId;

		string factionName = tile.getFactionKey();
		// Looks up the faction by this tile's key. The relationship level chooses both the
		// complexity and the item pool in the switch below.
		int relationshipLevel = map.factions.availableFactions[factionName].relationshipLevel;

		List<IslandMapStruct> trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", tile.biome);
		}

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", -1);
		}
		
		sameIslandId = trueIslands[Random.Range(0, trueIslands.Count)].islandId;
		// Holds the tileId of the first guild tile on the chosen island. It is passed as the
		// targetTile argument of GenerateDeliveryQuest, with sameIslandId as the island.
		int targetIslandId = map.GetIslandWithId(sameIslandId).GetFirstTileWithType("ixnenex_tradeguild", false).tileId;

		QuestGenerator.COMPLEXITY questComplexity = QuestGenerator.COMPLEXITY.BASIC;
		string[] possibleItems = null;

		// Level 0 gives BASIC with three raw goods and level 1 gives MEDIUM with four. The default
		// covers level 2 and above, and any negative value, with MEDIUM and two refined goods.
		switch(relationshipLevel) {
			case 0:
				questComplexity = QuestGenerator.COMPLEXITY.BASIC;
				possibleItems = new string[] { "res_spices", "res_tea", "res_iron" };
				break;
			case 1:
				questComplexity = QuestGenerator.COMPLEXITY.MEDIUM;
				possibleItems = new string[] { "res_spices", "res_tea", "res_dyes", "res_iron_ingot" };
				break;
			default:
				questComplexity = QuestGenerator.COMPLEXITY.MEDIUM;
				possibleItems = new string[] { "res_dyes", "res_iron_ingot" };
				break;
		}

		proposedQuest = GenerateDeliveryQuest(sameIslandId, targetIslandId, possibleItems, questComplexity);
	}

	/// <summary>
	/// Uses the same three-step destination search and random pick as the red biome. Only the pools
	/// differ, and here the default tier rises to ADVANCED with medicine and gears.
	/// </summary>
	void GenerateYellowBiomeQuests(IslandTileStruct relatedStruct) {
		GameMap map = Profile.getInstance().activeSession.currentMap;
		int sameIslandId = relatedStruct.islandId;

		string factionName = tile.getFactionKey();
		int relationshipLevel = map.factions.availableFactions[factionName].relationshipLevel;

		List<IslandMapStruct> trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", tile.biome);
		}

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", -1);
		}

		sameIslandId = trueIslands[Random.Range(0, trueIslands.Count)].islandId;
		int targetIslandId = map.GetIslandWithId(sameIslandId).GetFirstTileWithType("ixnenex_tradeguild", false).tileId;

		QuestGenerator.COMPLEXITY questComplexity = QuestGenerator.COMPLEXITY.BASIC;
		string[] possibleItems = null;

		switch (relationshipLevel) {
			case 0:
				questComplexity = QuestGenerator.COMPLEXITY.BASIC;
				possibleItems = new string[] { "res_wheat", "res_spices" };
				break;
			case 1:
				questComplexity = QuestGenerator.COMPLEXITY.MEDIUM;
				possibleItems = new string[] { "res_spices", "res_wheat", "res_gem", "res_dyes" };
				break;
			default:
				questComplexity = QuestGenerator.COMPLEXITY.ADVANCED;
				possibleItems = new string[] { "res_medicine", "res_gear" };
				break;
		}

		proposedQuest = GenerateDeliveryQuest(sameIslandId, targetIslandId, possibleItems, questComplexity);
	}

	/// <summary>
	/// True only in a campaign session, on a biome 0 tile, while flag "0" is unset and a quest slot
	/// is free.
	/// </summary>
	public static bool SupplyChainQuestAvailable(IslandTileStruct islandTile, Profile p) {
		return p.activeSession.CanAddQuest() && islandTile.biome == 0 && p.activeSession.isCampaign() && !p.activeSession.hasFlag("0");
    }

	/// <summary>
	/// True only on a biome 1 tile, with flag "4" set, flag "5" unset and a quest slot free.
	/// </summary>
	public static bool MedicineQuestAvailable(IslandTileStruct islandTile, Profile p) {
		return p.activeSession.CanAddQuest() && islandTile.biome == 1 && p.activeSession.hasFlag("4") && !p.activeSession.hasFlag("5");
    }

	//These ones can ask for components of the advanced ingredients
	void GenerateLightblueBiomeQuests(IslandTileStruct relatedStruct) {
		// Uses the same selection as the red and yellow generators, but draws on a flour- and
		// glass-based pool, with ADVANCED at level 2 and above.
		GameMap map = Profile.getInstance().activeSession.currentMap;
		int sameIslandId = relatedStruct.islandId;

		string factionName = tile.getFactionKey();
		int relationshipLevel = map.factions.availableFactions[factionName].relationshipLevel;

		List<IslandMapStruct> trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, tile.biome);

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", tile.biome);
		}

		if (trueIslands.Count < 2) {
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", -1);
		}

		sameIslandId = trueIslands[Random.Range(0, trueIslands.Count)].islandId;
		int targetIslandId = map.GetIslandWithId(sameIslandId).GetFirstTileWithType("ixnenex_tradeguild", false).tileId;

		QuestGenerator.COMPLEXITY questComplexity = QuestGenerator.COMPLEXITY.BASIC;
		string[] possibleItems = null;

		switch (relationshipLevel) {
			case 0:
				questComplexity = QuestGenerator.COMPLEXITY.BASIC;
				possibleItems = new string[] { "res_wheat", "res_tea" };
				break;
			case 1:
				questComplexity = QuestGenerator.COMPLEXITY.MEDIUM;
				possibleItems = new string[] { "res_wheat", "res_flour" };
				break;
			default:
				questComplexity = QuestGenerator.COMPLEXITY.ADVANCED;
				possibleItems = new string[] { "res_flour", "res_glass", "res_medicine" };
				break;
		}

		proposedQuest = GenerateDeliveryQuest(sameIslandId, targetIslandId, possibleItems, questComplexity);
	}

	/// <summary>
	/// At level 0 this searches unvisited guild islands with a 990f argument and no biome filter.
	/// It then keeps only islands whose first tile shares this tile's biome.
	/// </summary>
	void GenerateBasicBiomeQuests(IslandTileStruct relatedStruct) {
		GameMap map = Profile.getInstance().activeSession.currentMap;
		int sameIslandId = relatedStruct.islandId;
		List<IslandMapStruct> trueIslands = null;

		string factionName = tile.getFactionKey();
		int relationshipLevel = map.factions.availableFactions[factionName].relationshipLevel;

		if (relationshipLevel == 0) {
			trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, 990f, -1);
			// Walks backwards so RemoveAt does not shift elements that are still unchecked.
			for (int i = trueIslands.Count - 1; i >= 0; i--) {
				if (trueIslands[i].tiles[0].biome != relatedStruct.biome) {
					trueIslands.RemoveAt(i);
                }
            }
		} else {
			if (Profile.getInstance().activeSession.getPlayerShip().isBeginnerShip())
				trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, tile.biome, -1);
			else
				trueIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, -1f, -1);
		}

		// For a beginner ship this replaces any list built above with every guild island in this
		// tile's biome.
		if (Profile.getInstance().activeSession.getPlayerShip().isBeginnerShip())
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", tile.biome);

		// If fewer than two candidates remain, it falls back to guild islands in every biome.
		if(trueIslands.Count < 2){
			Debug.Log(" No relevant unvisited islands found ");
			trueIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", -1);
		}

		// Starts equal to this island's id, so it keeps drawing until it picks a different island.
		// The list must therefore contain at least one other island for the loop to end.
		while (sameIslandId == relatedStruct.islandId) {
			int index = Random.Range(0, trueIslands.Count);
			sameIslandId = trueIslands[index].islandId;
		}

		int targetTileId = map.GetIslandWithId(sameIslandId).GetFirstTileWithType("ixnenex_tradeguild", false).tileId;

		// Level 0 gives a letter from this guild to the chosen one. Levels 1 to 3 flip a coin
		// between a fetch quest ending at this guild or at the chosen guild. Levels above 3 leave
		// proposedQuest unchanged.
		if (relationshipLevel == 0) {
			proposedQuest = QuestGenerator.GenerateLetterQuest(relatedStruct.islandId, relatedStruct.tileId, sameIslandId, targetTileId);
		} else if (relationshipLevel == 1) {
			if(Random.Range(0, 2) == 0) {
				proposedQuest = GenerateBasicFetchQuest(tile.islandId, tile.tileId);
            } else {
				proposedQuest = GenerateBasicFetchQuest(sameIslandId, targetTileId);
			}
		} else if (relationshipLevel == 2) {
			if (Random.Range(0, 2) == 0) {
				proposedQuest = GenerateIntermediateFetchQuest(tile.islandId, tile.tileId);
			} else {
				proposedQuest = GenerateIntermediateFetchQuest(sameIslandId, targetTileId);
			}
		} else if (relationshipLevel == 3) {
			if (Random.Range(0, 2) == 0) {
				proposedQuest = GenerateAdvancedFetchQuest(tile.islandId, tile.tileId);
			} else {
				proposedQuest = GenerateAdvancedFetchQuest(sameIslandId, targetTileId);
			}
		}
	}

	public TradeGuildProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		// A new quest is generated only when canHaveQuest allows it. Otherwise proposedQuest keeps
		// the quest generated earlier, and the tracker fields are left alone.
		if (canHaveQuest(proposedQuest, questTracker)) {
			questTracker.lastProposedIslandId = Profile.getInstance().activeSession.islandId;
			questTracker.lastSession = Profile.getInstance().activeSession;

			if (tile.biome == 0) {
				GenerateBasicBiomeQuests(relatedStruct);
			} else if (tile.biome == 1) {
				GenerateRedBiomeQuests(relatedStruct);
			} else if (tile.biome == 2) {
				GenerateYellowBiomeQuests(relatedStruct);
			} else if (tile.biome == 3) {
				GenerateLightblueBiomeQuests(relatedStruct);
			}
		}

		// The guild descriptor prefab is loaded only once and then shared, so later constructors
		// skip the Resources lookup.
		if (tradeGuildDescriptorPrefab == null) {
			tradeGuildDescriptorPrefab = (GameObject)(Resources.Load("buildinginfo/tradeguild", typeof(GameObject)));
		}
	}

	public QuestGenerator.Quest GenerateDeliveryQuest(int targetIsland, int targetTile, string[] possibleItems, QuestGenerator.COMPLEXITY assumedComplexity) {
		//Figure out how many items we want
		int maxItemCt = Mathf.Min(2, possibleItems.Length);
		// Random.Range with ints excludes the upper bound. So the count is 1 to min(2, pool size):
		// one or two items from the pools above, which all hold at least two entries.
		ResourceContainer.StoredItem[] items = new ResourceContainer.StoredItem[Random.Range(1, maxItemCt + 1)];
		List<int> checkList = new List<int>();

		for(int i = 0; i < items.Length; i++) {
			int fetchIndex = Random.Range(0, possibleItems.Length);

			// Re-rolls until it draws an unused index, so the items in a single quest are
			// distinct. This ends because the item count never exceeds the pool size.
			while (checkList.Contains(fetchIndex)) {
				fetchIndex = Random.Range(0, possibleItems.Length);
            }

			checkList.Add(fetchIndex);

			int stackSize = ResourceLoader.GetMaxStackSize(possibleItems[fetchIndex]);
			// The amount is drawn from half a stack up to a full stack inclusive. For example, a
			// stack size of 20 gives 10 to 20, and a stack size of 5 gives 2 to 5 by integer
			// division.
			items[i] = new ResourceContainer.StoredItem(possibleItems[fetchIndex], Random.Range(stackSize / 2, stackSize + 1));
		}

		// The quest starts at this tile, with the destination and complexity passed through
		// unchanged.
		return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, assumedComplexity, items);
	}

	public QuestGenerator.Quest GenerateBasicFetchQuest(int targetIsland, int targetTile){
		// Chooses one or two distinct goods from four fixed raw materials, with the target passed
		// in by the caller.
		ResourceContainer.StoredItem[] quests = new ResourceContainer.StoredItem[Random.Range(1, 3)];
		List<int> checkList = new List<int>();
		for(int i = 0; i < quests.Length; i++){
			int item = Random.Range(0, 4);
			while (checkList.Contains(item)) {
				item = Random.Range(0, 4);
			}

			checkList.Add(item);

			switch (item) {
				case 0:
					// The base is multiplied by 1 to 3 and divided by the item count using integer
					// division. For two items, apples at most give 8*3/2 = 12 and wood at least
					// gives 5*1/2 = 2.
					quests[i] = new ResourceContainer.StoredItem("res_wood", (5 * Random.Range(1, 4)) / quests.Length);
					break;
				case 1:
					quests[i] = new ResourceContainer.StoredItem("res_apple", (8 * Random.Range(1, 4)) / quests.Length);
					break;
				case 2:
					quests[i] = new ResourceContainer.StoredItem("res_stone", (4 * Random.Range(1, 4)) / quests.Length);
					break;
				case 3:
					quests[i] = new ResourceContainer.StoredItem("res_sand", (10 * Random.Range(1, 4)) / quests.Length);
					break;
			}
			// Each amount is capped at its resource's maximum stack size after the division.
			int maxSize = ResourceLoader.GetMaxStackSize(quests[i].key);
			if (quests[i].amount > maxSize) {
				quests[i].amount = maxSize;
			}
		}

		return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.BASIC, quests);
	}

	/// <summary>
	/// Follows the same shape as the basic fetch with refined goods. Brick and glass multiply by 1
	/// to 4, iron ingot and flour by 1 to 3. Two iron ingot items at the lowest roll give 2*1/2 =
	/// 1.
	/// </summary>
	public QuestGenerator.Quest GenerateIntermediateFetchQuest(int targetIsland, int targetTile) {
		ResourceContainer.StoredItem[] quests = new ResourceContainer.StoredItem[Random.Range(1, 3)];
		List<int> checkList = new List<int>();
		for (int i = 0; i < quests.Length; i++) {
			int item = Random.Range(0, 4);
			while (checkList.Contains(item)) {
				item = Random.Range(0, 4);
			}

			checkList.Add(item);

			switch (item) {
				case 0:
					quests[i] = new ResourceContainer.StoredItem("res_brick", (5 * Random.Range(1, 5)) / quests.Length);
					break;
				case 1:
					quests[i] = new ResourceContainer.StoredItem("res_iron_ingot", (2 * Random.Range(1, 4)) / quests.Length);
					break;
				case 2:
					quests[i] = new ResourceContainer.StoredItem("res_glass", (6 * Random.Range(1, 5)) / quests.Length);
					break;
				case 3:
					quests[i] = new ResourceContainer.StoredItem("res_flour", (5 * Random.Range(1, 4)) / quests.Length);
					break;
			}
			int maxSize = ResourceLoader.GetMaxStackSize(quests[i].key);
			if (quests[i].amount > maxSize) {
				quests[i].amount = maxSize;
			}
		}

		return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.MEDIUM, quests);
	}

	public QuestGenerator.Quest GenerateAdvancedFetchQuest(int targetIsland, int targetTile) {
		// Asks for exactly one item, so the divisor is always 1 and the duplicate check never
		// re-rolls.
		ResourceContainer.StoredItem[] quests = new ResourceContainer.StoredItem[1];
		List<int> checkList = new List<int>();
		for (int i = 0; i < quests.Length; i++) {
			int item = Random.Range(0, 2);
			while (checkList.Contains(item)) {
				item = Random.Range(0, 2);
			}

			checkList.Add(item);

			switch (item) {
				case 0:
					// Before clamping, bottles come to 10, 20 or 30 and gears to 5, 10, 15 or 20.
					// Both are then capped at stack size.
					quests[i] = new ResourceContainer.StoredItem("res_bottle", (10 * Random.Range(1, 4)) / quests.Length);
					break;
				case 1:
					quests[i] = new ResourceContainer.StoredItem("res_gear", (5 * Random.Range(1, 5)) / quests.Length);
					break;
			}
			int maxSize = ResourceLoader.GetMaxStackSize(quests[i].key);
			if (quests[i].amount > maxSize) {
				quests[i].amount = maxSize;
			}
		}

		return QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, targetIsland, targetTile, QuestGenerator.COMPLEXITY.ADVANCED, quests);
	}

	public void BuildMailbox() {
		GameSession session = Profile.getInstance().activeSession;

		// Affordability is checked against session resources and the ship's main container. The
		// actual purchase is deferred into the menu-close callback.
		if (ResourceCostHint.CanAfford(mailboxCosts, session.resources, session.getPlayerShip().mainShipContainer)) {
			BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
				Debug.Log("Installed mailbox");
				ResourceCostHint.Purchase(mailboxCosts, session.resources, session.getPlayerShip().mainShipContainer);

				string factionName = tile.getFactionKey();
				// An empty faction key skips the reputation step. Otherwise reputation rises by
				// 200, and the rank panel appears only when the increase result reports a positive
				// amount.
				if (factionName != "") {
					FactionRelationship.Faction.ReputationIncreaseResult result = session.currentMap.factions.availableFactions[factionName].IncreaseReputation(200);

					if (result.amount > 0) {
						FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), session.currentMap.factions.availableFactions[factionName].factionName, TranslationHandler.Translate(result.repLevel.relationshipLevelNameKey)), 3, result, true);
					}
				}

				(tile as TradeGuildTileStruct).InstallMailbox();
				// The mailbox is installed first, then the "mailbox_built" message goes out on the
				// "mail" channel, so listeners observe a tile that already has a mailbox.
				SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("mailbox_built"));

				MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
			});
		} else {
			// On failure a toast is shown and the menu stays open.
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_mailbox"), false, false);
		}
	}

	public void ExplainMailboxPurchase() {
		// Uses the translated building type as the title with an empty body. ResourceCostHint.Init
		// then shows the mailbox costs against the player's session and ship inventories.
		EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate(tile.buildingType), "", true, new Vector2(0.0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0.0f), false)
			.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate("construct_mailbox"), TranslationHandler.Translate("construct_mailbox_description"), mailboxCosts, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
	}
}
