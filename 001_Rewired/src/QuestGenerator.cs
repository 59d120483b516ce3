/*
 * Defines the game's quest records and the static factories that build them from the current map.
 * Each factory returns a MultiLayerQuest: an ordered array of intermediate steps plus a final
 * target and gold, experience and ticket rewards. The quest's currentStep index moves through that
 * array as steps complete, and it drives which target, character line, hint and completion status
 * the quest reports. Completing a step or a quest broadcasts a message on QUEST_CHANNEL through
 * ObserverEngine, and delivery steps then take the required items from the session's resources and
 * the ship's hold. Save and Load write and read fields in a fixed order, with save-version checks
 * for fields that older saves lack.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using UnityEngine;

/// <summary>
/// Outer holder class, never instantiated here: it nests the quest types and exposes static
/// generators and message-key constants.
/// </summary>
public class QuestGenerator {
    /// <summary>
    /// Stored as an int by Quest.Save and cast back by Quest.Load, so the numeric values are part
    /// of the save format.
    /// </summary>
    public enum QUEST_TYPE : int {
        NONE = 0,
        TRAVEL = 1,
        FETCH = 2,
        MULTILAYER = 3
    }

    /// <summary>
    /// Base quest whose defaults make it complete fully at once and show empty text. The subclasses
    /// override the text, target and completion checks.
    /// </summary>
    public class Quest {
        public int originIslandId;
        public int originIslandTile;
        public int targetIslandId;
        public int targetTileId;
        public int goldReward;
        public int ticketReward;
        public int expReward;
        public QUEST_TYPE qType;
        /// <summary>
        /// Set to null by both the full constructor and Load, and not written by Save.
        /// </summary>
        public ResourceContainer rewards;

        /// <summary>
        /// Not part of the saved record, so a reloaded quest reports false until Complete runs
        /// again.
        /// </summary>
        private bool isCompleted;

        public bool wasCompleted() {
            return isCompleted;
        }

        /// <summary>
        /// The parameter order puts gold, then experience, then tickets, which differs from the
        /// order the fields are declared in. Callers must pass rewards in that order.
        /// </summary>
        public Quest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, QUEST_TYPE _qType) {
            originIslandId = _islandId;
            originIslandTile = _islandTileId;
            ticketReward = _ticketReward;
            targetIslandId = _targetIslandId;
            targetTileId = _targetTileId;
            goldReward = _goldReward;
            expReward = _expReward;
            qType = _qType;
            rewards = null;
        }

        /// <summary>
        /// The base quest has no text. Subclasses supply translated descriptions.
        /// </summary>
        public virtual string GetDescription() {
            return "";
        }

        /// <summary>
        /// Falls back to the full description. MultiLayerQuest overrides it to show only the
        /// current step.
        /// </summary>
        public virtual string GetMapHintDescription() {
            return GetDescription();
        }

        public virtual string GetCharName() {
            return "";
        }

        public virtual string GetCharLine() {
            return "";
        }

        public virtual string GetName() {
            return "";
        }

        public virtual int GetTargetTileId() {
            return targetTileId;
        }

        public virtual int GetTargetIslandId() {
            return targetIslandId;
        }

        /// <summary>
        /// Returned by CanComplete: NONE means nothing can be done yet, COMPLETE_CURRENT_STEP means
        /// an intermediate step is ready, and COMPLETE_FULLY means the whole quest can close.
        /// </summary>
        public enum COMPLETION_STATUS : int {
            NONE = 0,
            COMPLETE_CURRENT_STEP = 1,
            COMPLETE_FULLY = 2
        }

        /// <summary>
        /// The base quest has no requirement, so it always reports COMPLETE_FULLY whatever profile
        /// is passed.
        /// </summary>
        public virtual COMPLETION_STATUS CanComplete(Profile p) {
            return COMPLETION_STATUS.COMPLETE_FULLY;
        }

        /// <summary>
        /// Marks the quest done, then broadcasts QUEST_COMPLETED_KEY on the quest channel.
        /// Subclasses call this before or after their own work, which fixes the order of the
        /// messages listeners receive.
        /// </summary>
        public virtual void Complete(Profile p) {
            isCompleted = true;
            ObserverEngine.ObserverMessage m = new ObserverEngine.ObserverMessage(QuestGenerator.QUEST_COMPLETED_KEY);
            ObserverEngine.instance.SendGameMessage(QUEST_CHANNEL, m);
        }

        /// <summary>
        /// Writes eight Int32 values in a fixed order. Load reads them back in exactly this
        /// sequence, and subclass Save methods append their own fields after these.
        /// </summary>
        public virtual void Save(BinaryWriter writer) {
            writer.Write(this.originIslandId);
            writer.Write(this.originIslandTile);
            writer.Write(this.targetIslandId);
            writer.Write(this.targetTileId);
            writer.Write(this.goldReward);
            writer.Write(this.expReward);
            writer.Write(this.ticketReward);
            writer.Write((int)this.qType);
        }

        /// <summary>
        /// The mirror of Save. The parameterless constructor plus this method rebuild a quest from
        /// a stream positioned at its first field.
        /// </summary>
        public virtual void Load(BinaryReader reader, int loadedSaveVer) {
            this.originIslandId = reader.ReadInt32();
            this.originIslandTile = reader.ReadInt32();
            this.targetIslandId = reader.ReadInt32();
            this.targetTileId = reader.ReadInt32();
            this.goldReward = reader.ReadInt32();
            this.expReward = reader.ReadInt32();
            // Saves older than version 6 have no ticket field, so the reader must not consume one;
            // those quests get a reward of 1 ticket.
            if (loadedSaveVer < 6) this.ticketReward = 1; else
                this.ticketReward = reader.ReadInt32();
            this.qType = (QuestGenerator.QUEST_TYPE)reader.ReadInt32();
            this.rewards = null;
        }

        /// <summary>
        /// Leaves every field at its default for Load to fill in.
        /// </summary>
        public Quest() { }

        /// <summary>
        /// The base test matches only the final target island. MultiLayerQuest checks the current
        /// step instead.
        /// </summary>
        public virtual bool IsQuestTarget(int id) {
            return targetIslandId == id;
        }
    }

    /// <summary>
    /// Single-destination quest whose text names the target island. No generator in this class
    /// builds one: GenerateLetterQuest builds a MultiLayerQuest with the same translation key
    /// instead.
    /// </summary>
    public class TravelQuest : Quest {
        public TravelQuest() : base() { }

        public TravelQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward) : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.TRAVEL) {
            Debug.Log("Created travel quest on island:" + targetIslandId + " targeting" + targetTileId);
        }

        /// <summary>
        /// Reads the island name from the active session's map, so targetIslandId must be a valid
        /// index there when the text is built.
        /// </summary>
        public override string GetDescription() {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("letter_delivery_quest_text"), gameMap.islands[targetIslandId].name);
        }

        public override string GetName() {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("letter_delivery_quest_name"), gameMap.islands[targetIslandId].name);
        }
    }

    /// <summary>
    /// Quest made of ordered intermediate steps. currentStep points at the active step, and once it
    /// reaches steps.Length only the quest's own final target remains.
    /// </summary>
    public class MultiLayerQuest : Quest {
        /// <summary>
        /// One stage of a multi-layer quest: a translation key, a target island and tile, a type,
        /// and an optional speaker and line shown while the stage is active.
        /// </summary>
        public class INTERMEDIATE_STEP {
            ///
            /// Note: the positions of these should ALWAYS stay the same, to ensure proper load/save function
            ///
            public enum STEP_TYPE : int {
                /// <summary>
                /// The int value is written first by Save and read by MultiLayerQuest.Load to
                /// choose which subclass constructor parses the rest of the record.
                /// </summary>
                VISIT = 0,
                TAKE_PASSENGER = 1,
                PASSENGER_VISITS = 2,
                RETURN_PASSENGER = 3,
                BUY_ISLAND = 4,
                BUILD_BUILDING = 5,
                RESOURCE_DELIVERY = 6,
                MAILBOX_BUILDING = 7,
                BUILD_ORA_WORKSHOP = 8,
                // The steps naming in charLine a building the player must own: buy its island, build it.
                CHARLINE = BUY_ISLAND,
                COST = BUILD_BUILDING
            }
            public string name;
            public int targetTile;
            public int targetIsland;
            public STEP_TYPE stepType;
            public string charName;
            /// <summary>
            /// For island-purchase and building-purchase steps this holds a building type key
            /// rather than dialogue, and their descriptions translate it.
            /// </summary>
            public string charLine;

            /// <summary>
            /// True for plain steps. The ORA workshop step overrides it to false, so whatever calls
            /// this can tell that the step needs an explicit action.
            /// </summary>
            public virtual bool CanCompleteAutomatically() {
                return true;
            }

            /// <summary>
            /// The speaker and line default to empty strings.
            /// </summary>
            public INTERMEDIATE_STEP(string _name, int _targetIsland, int _targetTile, STEP_TYPE sType,
                string _charName = "", string _charLine = "") {
                name = _name;
                targetIsland = _targetIsland;
                targetTile = _targetTile;
                stepType = sType;
                charName = _charName;
                charLine = _charLine;
            }

            /// <summary>
            /// Writes stepType first, so a loader can read the type before choosing a constructor.
            /// Subclasses append their own fields after these six.
            /// </summary>
            public virtual void Save(BinaryWriter writer) {
                writer.Write((int)this.stepType);
                writer.Write(name);
                writer.Write(targetIsland);
                writer.Write(targetTile);
                writer.Write(charName);
                writer.Write(charLine);
            }

            /// <summary>
            /// Expects the stepType Int32 to have been consumed already by the caller; reading
            /// begins at the name.
            /// </summary>
            public INTERMEDIATE_STEP(BinaryReader reader, int loadedSaveVer, STEP_TYPE sType) {
                stepType = sType;
                name = reader.ReadString();
                targetIsland = reader.ReadInt32();
                targetTile = reader.ReadInt32();
                charName = reader.ReadString();
                charLine = reader.ReadString();
            }

            /// <summary>
            /// Plain steps have no requirement; delivery and workshop steps override this with an
            /// affordability check.
            /// </summary>
            public virtual bool canComplete(Profile p) {
                return true;
            }

            /// <summary>
            /// Formats the translated key with the target island's name, which needs a valid
            /// targetIsland. The steps built with -1 targets override this method.
            /// </summary>
            public virtual string GetDescription(GameMap map) {
                return string.Format(TranslationHandler.Translate(name), map.islands[targetIsland].name);
            }

            /// <summary>
            /// Broadcasts QUEST_PART_COMPLETED_KEY with this step in data slot 0, so listeners can
            /// tell which stage finished.
            /// </summary>
            public virtual void Complete(Profile p) {
                ObserverEngine.ObserverMessage m = new ObserverEngine.ObserverMessage(QUEST_PART_COMPLETED_KEY);
                m.data[0] = this;
                ObserverEngine.instance.SendGameMessage(QUEST_CHANNEL, m);
            }

            /// <summary>
            /// Formats only when the translation contains "{0}", so names without a placeholder
            /// work even when targetIsland is -1.
            /// </summary>
            public virtual string GetName() {
                string translatedName = TranslationHandler.Translate(name);
                if (translatedName.Contains("{0}")) {
                    return string.Format(translatedName, Profile.getInstance().activeSession.currentMap.islands[targetIsland].name);
                }
                return translatedName;
            }

            /// <summary>
            /// Matches only by island id; the tile is not compared.
            /// </summary>
            public virtual bool IsTarget(int islandId) {
                return targetIsland == islandId;
            }
        }

        /// <summary>
        /// Step that asks the player to hand over a set of items at a target tile. The required
        /// amounts are pre-merged into completionCosts.
        /// </summary>
        public class INTERMEDIATE_STEP_RESOUCE_DELIVERY : INTERMEDIATE_STEP {
            private ResourceContainer requiredItems;
            /// <summary>
            /// Built by PrepRequirements from requiredItems and rebuilt after loading, since only
            /// requiredItems is saved.
            /// </summary>
            private ResourceCostHint.ResourceCostRecord[] completionCosts;

            /// <summary>
            /// Reads the base fields, then the item container that Save appended.
            /// </summary>
            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY) {
                requiredItems = new ResourceContainer(reader, loadedSaveVer);
                PrepRequirements();
                // A step saved with the description key as its name is switched to the matching
                // name key.
                if (name == "resource_delivery_quest_text") {
                    name = "resource_delivery_quest_name";
                }
            }

            public override void Save(BinaryWriter writer) {
                base.Save(writer);
                requiredItems.Save(writer);
            }

            /// <summary>
            /// The step type is fixed to RESOURCE_DELIVERY regardless of caller.
            /// </summary>
            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(string _name, int _targetIsland, int _targetTile, ResourceContainer _requiredItems, string _charName = "", string _charLine = "")
                : base(_name, _targetIsland, _targetTile, INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY, _charName, _charLine) {
                requiredItems = _requiredItems;
                PrepRequirements();
            }

            /// <summary>
            /// Builds one sprite line per item with a positive amount, then fills the translation's
            /// slots: {0} is the item list, {1} the island name, and {2} the translated building
            /// type of the target tile. For example, 3 res_wood gives the line "\n&lt;sprite
            /// name="res_wood"&gt;x 3".
            /// </summary>
            public override string GetDescription(GameMap map) {
                ReadOnlyCollection<ResourceContainer.StoredItem> items = requiredItems.getRawItems();
                string itemString = "";
                for (int i = 0; i < items.Count; i++) {
                    if (items[i] != null && items[i].amount > 0) {
                        itemString += "\n<sprite name=\"" + items[i].key + "\">x " + items[i].amount;
                    }
                }
                return string.Format(TranslationHandler.Translate("resource_delivery_quest_text"), itemString, map.islands[targetIsland].name, TranslationHandler.Translate(map.islands[targetIsland].tiles[targetTile].buildingType));
            }

            /// <summary>
            /// Merges container slots into one cost record per item key, since a large amount may
            /// be split across several stacks.
            /// </summary>
            private void PrepRequirements() {
                ReadOnlyCollection<ResourceContainer.StoredItem> items = requiredItems.getRawItems();
                Dictionary<string, int> rebuiltMap = new Dictionary<string, int>();
                // Skips null and non-positive slots and sums the rest. For example, slots [wood 5,
                // stone 3, wood 4] become the records wood 9 and stone 3.
                for (int i = 0; i < items.Count; i++) {
                    if (items[i] != null && items[i].amount > 0) {
                        if (!rebuiltMap.ContainsKey(items[i].key)) {
                            rebuiltMap[items[i].key] = items[i].amount;
                        } else rebuiltMap[items[i].key] += items[i].amount;
                    }
                }
                // The array is sized to the number of distinct keys, so an empty or all-zero
                // container yields an empty cost list.
                completionCosts = new ResourceCostHint.ResourceCostRecord[rebuiltMap.Count];
                int index = 0;
                foreach (KeyValuePair<string, int> keyVal in rebuiltMap) {
                    completionCosts[index++] = new ResourceCostHint.ResourceCostRecord(keyVal.Value, ResourceCostHint.ResourceCostRecord.resType.item, keyVal.Key);
                }
            }

            /// <summary>
            /// The part-completed message goes out before the items are deducted from the session
            /// resources and the ship's main container.
            /// </summary>
            public override void Complete(Profile p) {
                base.Complete(p);
                ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }

            /// <summary>
            /// Checks affordability against the singleton profile's session; the p argument is not
            /// consulted.
            /// </summary>
            public override bool canComplete(Profile p) {
                Profile prof = Profile.getInstance();
                return ResourceCostHint.CanAfford(completionCosts, prof.activeSession.resources, prof.activeSession.getPlayerShip().mainShipContainer);
            }
        }

        /// <summary>
        /// Step to acquire an island with a given building. It has no map target (-1, -1), and the
        /// building type is kept in charLine for the description.
        /// </summary>
        public class INTERMEDIATE_STEP_ISLAND_PURCHASE : INTERMEDIATE_STEP {
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND) { }

            /// <summary>
            /// Passes the building type as the charLine argument, so the quest's GetCharLine
            /// returns that key while this step is active.
            /// </summary>
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(string _name, string islandBuildingType) : base(_name, -1, -1, INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND, "", islandBuildingType) {

            }

            /// <summary>
            /// Formats the translated step name with the translated building type rather than an
            /// island name, which avoids indexing the map with -1.
            /// </summary>
            public override string GetDescription(GameMap map) {
                return string.Format(TranslationHandler.Translate(name), TranslationHandler.Translate(charLine));
            }

            /// <summary>
            /// The name and the description are the same string for this step.
            /// </summary>
            public override string GetName() {
                return GetDescription(Profile.getInstance().activeSession.currentMap);
            }
        }

        /// <summary>
        /// Step whose completion costs a fixed amount of materials and is not completed
        /// automatically.
        /// </summary>
        public class INTERMEDIATE_STEP_ORA_WORKSHOP : INTERMEDIATE_STEP {
            /// <summary>
            /// Static and shared by every instance: 20 res_wood and 8 res_stone. Changing the array
            /// affects all workshop steps, including loaded ones.
            /// </summary>
            public static ResourceCostHint.ResourceCostRecord[] COMPLETION_COSTS = new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"), new ResourceCostHint.ResourceCostRecord(8, ResourceCostHint.ResourceCostRecord.resType.item, "res_stone") };
            /// <summary>
            /// Saved and loaded after the base fields; nothing else in this class reads or changes
            /// it.
            /// </summary>
            private bool restored;

            /// <summary>
            /// Reads the trailing boolean that Save appends after the base fields.
            /// </summary>
            public INTERMEDIATE_STEP_ORA_WORKSHOP(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, INTERMEDIATE_STEP.STEP_TYPE.BUILD_ORA_WORKSHOP) {
                restored = reader.ReadBoolean();
            }

            public INTERMEDIATE_STEP_ORA_WORKSHOP(int targetIsland, int targetTile) : base("ora_restore_workshop", targetIsland, targetTile, INTERMEDIATE_STEP.STEP_TYPE.BUILD_ORA_WORKSHOP, "", "") {
            }

            public override void Save(BinaryWriter writer) {
                base.Save(writer);
                writer.Write(restored);
            }

            /// <summary>
            /// Uses the singleton profile's session, as the delivery step does, and ignores p.
            /// </summary>
            public override bool canComplete(Profile p) {
                Profile prof = Profile.getInstance();
                return ResourceCostHint.CanAfford(COMPLETION_COSTS, prof.activeSession.resources, prof.activeSession.getPlayerShip().mainShipContainer);
            }

            /// <summary>
            /// Reports that this step must be completed by an explicit action.
            /// </summary>
            public override bool CanCompleteAutomatically() {
                return false;
            }

            /// <summary>
            /// Sends the part-completed message, then deducts the fixed wood and stone costs.
            /// </summary>
            public override void Complete(Profile p) {
                base.Complete(p);
                ResourceCostHint.Purchase(COMPLETION_COSTS, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }

        }

        /// <summary>
        /// Step counting mailboxes built in one biome. It has no fixed target; any island that
        /// passes IsTarget qualifies.
        /// </summary>
        public class INTERMEDIATE_STEP_MAILXBOX_BUILDING : INTERMEDIATE_STEP {
            public int mailboxesNeeded;
            public int mailboxesBuilt;
            public int targetBiome;

            /// <summary>
            /// Reads the three extra Int32 fields in the same order Save writes them: targetBiome,
            /// then needed, then built.
            /// </summary>
            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING) {
                targetBiome = reader.ReadInt32();
                mailboxesNeeded = reader.ReadInt32();
                mailboxesBuilt = reader.ReadInt32();
            }

            /// <summary>
            /// Starts with zero mailboxes built. Because targetIsland is -1, the base GetName only
            /// works while the name's translation has no "{0}".
            /// </summary>
            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(string _name, int _targetBiome, int _mailboxesNeeded) : base(_name, -1, -1, INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING, "", "") {
                targetBiome = _targetBiome;
                mailboxesNeeded = _mailboxesNeeded;
                mailboxesBuilt = 0;
            }

            public override void Save(BinaryWriter writer) {
                base.Save(writer);
                writer.Write(targetBiome);
                writer.Write(mailboxesNeeded);
                writer.Write(mailboxesBuilt);
            }

            /// <summary>
            /// Appends a progress count to the name; for example, with 1 built of 2 needed, the
            /// translation receives 1 and 2.
            /// </summary>
            public override string GetDescription(GameMap map) {
                return GetName() + " " + string.Format(TranslationHandler.Translate("mailboxes_installed"), mailboxesBuilt, mailboxesNeeded);
            }

            /// <summary>
            /// An island qualifies only if it has a trade guild tile without a mailbox and the
            /// biome of its first tile equals targetBiome.
            /// </summary>
            public override bool IsTarget(int islandId) {
                GameSession session = Profile.getInstance().activeSession;
                TradeGuildTileStruct gt = session.currentMap.islands[islandId].GetFirstTileWithType("ixnenex_tradeguild", false) as TradeGuildTileStruct;
                return (gt != null) && (session.currentMap.islands[islandId].tiles[0].biome == targetBiome && !gt.hasMailbox);
            }
        }

        /// <summary>
        /// Step to construct a building. The building type key is kept in charLine, and the
        /// generators pass -1 for the island and tile.
        /// </summary>
        public class INTERMEDIATE_STEP_BUILDING_PURCHASE : INTERMEDIATE_STEP {
            public INTERMEDIATE_STEP_BUILDING_PURCHASE(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING) { }

            /// <summary>
            /// As with the island purchase step, the building key travels in the charLine slot.
            /// </summary>
            public INTERMEDIATE_STEP_BUILDING_PURCHASE(string _name, int _targetIsland, int _targetTile, string buildingName) : base(_name, _targetIsland, _targetTile, INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING, "", buildingName) {
            }

            /// <summary>
            /// Describes the step with the translated building type, so it never indexes the map
            /// with the -1 island.
            /// </summary>
            public override string GetDescription(GameMap map) {
                return string.Format(TranslationHandler.Translate(name), TranslationHandler.Translate(charLine));
            }

            public override string GetName() {
                return GetDescription(Profile.getInstance().activeSession.currentMap);
            }
        }

        /// <summary>
        /// Not written by Save, so a quest rebuilt through Load keeps the enum default, VISIT.
        /// </summary>
        public QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE questStartAnimationType;
        string name;
        /// <summary>
        /// Ordered stages. currentStep indexes into them, and once it equals the length the quest
        /// is in its final return phase.
        /// </summary>
        private INTERMEDIATE_STEP[] steps;
        /// <summary>
        /// Runs from 0 to steps.Length. It is saved, so a reload resumes at the same stage.
        /// </summary>
        public int currentStep;
        /// <summary>
        /// A short tag for the quest variant, written after the steps. Saves older than version 14
        /// load it as an empty string.
        /// </summary>
        public string specialIndex;

        /// <summary>
        /// Speaker for the active step, or empty once all steps are done. GetCharLine below follows
        /// the same rule.
        /// </summary>
        public override string GetCharName() {
            if (currentStep < steps.Length) {
                return steps[currentStep].charName;
            }
            return "";
        }

        public override string GetCharLine() {
            if (currentStep < steps.Length) {
                return steps[currentStep].charLine;
            }
            return "";
        }

        /// <summary>
        /// Delivery steps show their full item list as the hint; other steps show only their name;
        /// a finished quest shows nothing.
        /// </summary>
        public override string GetMapHintDescription() {
            if (currentStep < steps.Length) {
                if (steps[currentStep].stepType == INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY) {
                    GameMap gameMap = Profile.getInstance().activeSession.currentMap;
                    return steps[currentStep].GetDescription(gameMap);
                } else {
                    return GetCurrentStepName();
                }
            } else {
                return "";
            }
        }

        /// <summary>
        /// Lists every step numbered from 1 and wraps finished ones in strike tags. For example,
        /// with currentStep 1 and two steps, the result is "&lt;s&gt;1) a&lt;/s&gt;\n2) b\n".
        /// </summary>
        public override string GetDescription() {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            string desc = "";
            for (int i = 0; i < steps.Length; i++) {
                if (i < currentStep) {
                    desc += "<s>";
                }
                desc += (i + 1) + ") " + steps[i].GetDescription(gameMap);
                if (i < currentStep) {
                    desc += "</s>";
                }
                desc += "\n";
            }

            return desc;
        }

        /// <summary>
        /// The quest type is always MULTILAYER, and currentStep starts at 0.
        /// </summary>
        public MultiLayerQuest(string _name, int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward,
            INTERMEDIATE_STEP.STEP_TYPE _questAnim, INTERMEDIATE_STEP[] _steps, string _specialIndex)
            : base(_islandId, _islandTileId, 
                _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.MULTILAYER) {
            questStartAnimationType = _questAnim;
            name = _name;
            currentStep = 0;
            steps = _steps;
            specialIndex = _specialIndex;
        }

        /// <summary>
        /// For Load only; steps stays null until Load fills it.
        /// </summary>
        public MultiLayerQuest() : base() { }

        /// <summary>
        /// After the base fields it reads the name, currentStep, the step count, and then each
        /// step, each prefixed by its type.
        /// </summary>
        public override void Load(BinaryReader reader, int loadedSaveVer) {
            base.Load(reader, loadedSaveVer);
            this.name = reader.ReadString();
            currentStep = reader.ReadInt32();
            int stepCount = reader.ReadInt32();
            // The array size comes from the stream, so a count of zero gives an empty quest that
            // CanComplete reports as fully completable.
            steps = new INTERMEDIATE_STEP[stepCount];
            for (int i = 0; i < steps.Length; i++) {
                // The type is read here rather than in the step constructors, to choose the
                // subclass that knows how to read the remaining fields.
                INTERMEDIATE_STEP.STEP_TYPE sType = (INTERMEDIATE_STEP.STEP_TYPE)reader.ReadInt32();
                switch (sType) {
                    case (INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING):
                        steps[i] = new INTERMEDIATE_STEP_BUILDING_PURCHASE(reader, loadedSaveVer);
                        break;
                    case (INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND):
                        steps[i] = new INTERMEDIATE_STEP_ISLAND_PURCHASE(reader, loadedSaveVer);
                        break;
                    case (INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY):
                        steps[i] = new INTERMEDIATE_STEP_RESOUCE_DELIVERY(reader, loadedSaveVer);
                        break;
                    case (INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING):
                        steps[i] = new INTERMEDIATE_STEP_MAILXBOX_BUILDING(reader, loadedSaveVer);
                        break;
                    case (INTERMEDIATE_STEP.STEP_TYPE.BUILD_ORA_WORKSHOP):
                        steps[i] = new INTERMEDIATE_STEP_ORA_WORKSHOP(reader, loadedSaveVer);
                        break;
                    default:
                        steps[i] = new INTERMEDIATE_STEP(reader, loadedSaveVer, sType);
                        break;
                }
            }
            // Version 14 added specialIndex; older streams end before it.
            if (loadedSaveVer < 14) {
                specialIndex = "";
            } else specialIndex = reader.ReadString();
        }

        /// <summary>
        /// Its field order must match Load exactly, including each step writing its own type first.
        /// </summary>
        public override void Save(BinaryWriter writer) {
            base.Save(writer);
            writer.Write(this.name);
            writer.Write(this.currentStep);
            writer.Write(this.steps.Length);
            for (int i = 0; i < steps.Length; i++) {
                this.steps[i].Save(writer);
            }
            writer.Write(specialIndex);
        }

        /// <summary>
        /// Returns null once every step is done, so callers must handle the final phase.
        /// </summary>
        public INTERMEDIATE_STEP GetCurrentStep() {
            if (currentStep < steps.Length) {
                return steps[currentStep];
            } else {
                return null;
            }
        }

        /// <summary>
        /// No step is a target after the last one, even the quest's own final target island.
        /// </summary>
        public override bool IsQuestTarget(int id) {
            if (currentStep >= steps.Length) return false;
            return steps[currentStep].IsTarget(id);
        }

        /// <summary>
        /// After all steps it shows a "return to" line naming the quest's final target island.
        /// </summary>
        public string GetCurrentStepName() {
            if (currentStep >= steps.Length) {
                return string.Format(TranslationHandler.Translate("multilayer_quest_return_to"), Profile.getInstance().activeSession.currentMap.islands[targetIslandId].name);
            }
            return steps[currentStep].GetName();
        }

        /// <summary>
        /// For 3 steps: with currentStep 0 or 1 it returns COMPLETE_CURRENT_STEP if that step can
        /// complete, with 2 it returns COMPLETE_FULLY if the step can complete, and with 3 it
        /// returns COMPLETE_FULLY unconditionally.
        /// </summary>
        public override COMPLETION_STATUS CanComplete(Profile p) {
            // Covers both "all steps done" and an empty step array, where Length - 1 is -1.
            if (currentStep > steps.Length - 1) {
                return QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY;
            }

            // The last step being ready means the whole quest can close at once.
            if (currentStep == steps.Length - 1) {
                if (!steps[currentStep].canComplete(p)) {
                    return QuestGenerator.Quest.COMPLETION_STATUS.NONE;
                }
                return COMPLETION_STATUS.COMPLETE_FULLY;
            } else {
                if (!steps[currentStep].canComplete(p)) {
                    return QuestGenerator.Quest.COMPLETION_STATUS.NONE;
                }
                return QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP;
            }
        }

        /// <summary>
        /// While steps remain, the current step's tile is reported; afterwards the quest's own
        /// target is. GetTargetIslandId follows the same rule.
        /// </summary>
        public override int GetTargetTileId() {
            if (currentStep >= steps.Length) {
                return targetTileId;
            }
            return steps[currentStep].targetTile;
        }

        public override int GetTargetIslandId() {
            if (currentStep >= steps.Length) {
                return targetIslandId;
            }
            return steps[currentStep].targetIsland;
        }

        /// <summary>
        /// Inserts the final target island's name only when the translation has a "{0}" slot.
        /// </summary>
        public override string GetName() {
            string translationName = TranslationHandler.Translate(name);
            if (translationName.Contains("{0}")) {
                GameMap gameMap = Profile.getInstance().activeSession.currentMap;
                return string.Format(TranslationHandler.Translate(name), gameMap.islands[targetIslandId].name);
            }
            return translationName;
        }

        /// <summary>
        /// Requires currentStep &lt; steps.Length, or the index throws. It broadcasts the step's
        /// completion before advancing.
        /// </summary>
        public void CompleteStep(Profile p) {
            steps[currentStep].Complete(p);
            currentStep += 1;
        }

        /// <summary>
        /// If a step is still open it completes first, so listeners receive the part message before
        /// the quest-completed one.
        /// </summary>
        public override void Complete(Profile p) {
            if (currentStep < steps.Length) {
                CompleteStep(p);
            }
            base.Complete(p);
        }
    }

    /// <summary>
    /// Quest that completes by handing over a set of items, using the same cost-merging approach as
    /// the delivery step. No generator here creates one.
    /// </summary>
    public class FetchQuest : Quest {
        public ResourceContainer requiredItems;
        /// <summary>
        /// Derived from requiredItems by PrepRequirements, in the constructor and again after Load;
        /// it is not saved.
        /// </summary>
        ResourceCostHint.ResourceCostRecord[] completionCosts;


        /// <summary>
        /// Leaves requiredItems and completionCosts null until Load runs.
        /// </summary>
        public FetchQuest() : base() { }

        public override void Complete(Profile p) {
            base.Complete(p);
            ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
        }


        /// <summary>
        /// Sums amounts per item key and ignores null or non-positive slots; for example, [ore 2,
        /// ore 3] becomes a single record ore 5.
        /// </summary>
        private void PrepRequirements() {
            ReadOnlyCollection<ResourceContainer.StoredItem> items = requiredItems.getRawItems();
            Dictionary<string, int> rebuiltMap = new Dictionary<string, int>();
            for (int i = 0; i < items.Count; i++) {
                if (items[i] != null && items[i].amount > 0) {
                    if (!rebuiltMap.ContainsKey(items[i].key)) {
                        rebuiltMap[items[i].key] = items[i].amount;
                    } else rebuiltMap[items[i].key] += items[i].amount;
                }
            }
            completionCosts = new ResourceCostHint.ResourceCostRecord[rebuiltMap.Count];
            int index = 0;
            foreach(KeyValuePair<string, int> keyVal in rebuiltMap) {
                completionCosts[index++] = new ResourceCostHint.ResourceCostRecord(keyVal.Value, ResourceCostHint.ResourceCostRecord.resType.item, keyVal.Key);
            }
        }

        /// <summary>
        /// Prepares the merged costs immediately, so CanComplete works right after construction.
        /// </summary>
        public FetchQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, ResourceContainer _requiredItems)
            : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.FETCH) {
            requiredItems = _requiredItems;
            PrepRequirements();
        }

        /// <summary>
        /// Affordability is checked against the singleton profile's session and its ship container,
        /// not the passed profile.
        /// </summary>
        public override QuestGenerator.Quest.COMPLETION_STATUS CanComplete(Profile p) {
            Profile prof = Profile.getInstance();
            if (ResourceCostHint.CanAfford(completionCosts, prof.activeSession.resources, prof.activeSession.getPlayerShip().mainShipContainer)) {
                return QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY;
            }
            return QuestGenerator.Quest.COMPLETION_STATUS.NONE;
        }

        /// <summary>
        /// Reads the container after the base fields, then rebuilds the cost list from it.
        /// </summary>
        public override void Load(BinaryReader reader, int loadedSaveVer) {
            base.Load(reader, loadedSaveVer);
            requiredItems = new ResourceContainer(reader, loadedSaveVer);
            PrepRequirements();
        }

        public override void Save(BinaryWriter writer) {
            base.Save(writer);
            requiredItems.Save(writer);
        }

        /// <summary>
        /// Same layout as the delivery step's description, using the quest's own target island and
        /// tile.
        /// </summary>
        public override string GetDescription() {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            ReadOnlyCollection<ResourceContainer.StoredItem> items = requiredItems.getRawItems();
            string itemString = "";
            for (int i = 0; i < items.Count; i++) {
                if (items[i] != null && items[i].amount > 0) {
                    itemString += "\n<sprite name=\"" + items[i].key + "\">x " + items[i].amount;
                }
            }
            return string.Format(TranslationHandler.Translate("resource_delivery_quest_text"), itemString, gameMap.islands[targetIslandId].name, TranslationHandler.Translate(gameMap.islands[targetIslandId].tiles[targetTileId].buildingType));
        }

        public override string GetName() {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("resource_delivery_quest_name"), gameMap.islands[targetIslandId].name);
        }
    }

    /// <summary>
    /// The one channel on which every quest message in this file is sent.
    /// </summary>
    public const string QUEST_CHANNEL = "";
    public const string QUEST_ACCEPTED_KEY = "QUEST_ACCEPTED";
    public const string QUEST_COMPLETED_KEY = "QUEST_COMPLETED";
    /// <summary>
    /// Sent by each intermediate step's Complete, with the step in data slot 0.
    /// </summary>
    public const string QUEST_PART_COMPLETED_KEY = "QUEST_PART_COMPLETED";

    public const string QUEST_BUILDING_BUILT = "BUILDING_BUILT_KEY";
    public const string QUEST_ISLAND_PURCHASED = "ISLAND_PURCHASED_KEY";
    public const string QUEST_MAILBOX_BUILT = "MAILBOX_BUILT_KEY";

    /// <summary>
    /// Index 0, the same data slot INTERMEDIATE_STEP.Complete fills with the step.
    /// </summary>
    public const int QUEST_POINTER_DATA_KEY = 0;

    /// <summary>
    /// Sets the fetch-quest reward rate per item and the ticket count: 1, 2 or 3 tickets.
    /// </summary>
    public enum COMPLEXITY : int {
        BASIC = 0,
        MEDIUM = 1,
        ADVANCED = 2
    }

    /// <summary>
    /// Builds a mailbox campaign with one step per number 1 to 3 that has trade guild islands,
    /// followed by a report back at the origin. The quest pays 4000 gold, 500 experience and 5
    /// tickets.
    /// </summary>
    internal static Quest GenerateMailboxQuest(int fromIsland, int fromTile) {
        GameSession session = Profile.getInstance().activeSession;
        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();
        // The same number is passed here as the filter and to the step as its target biome.
        List<IslandMapStruct> bldgs = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 1);
        if (bldgs.Count > 0) {
            // At most 2 mailboxes are needed per step; for example, 5 matching guild islands still
            // require 2, and 1 requires 1.
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_redcloud", 1, Mathf.Min(bldgs.Count, 2)));
        }
        bldgs = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 2);
        if (bldgs.Count > 0) {
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_sunfall", 2, Mathf.Min(bldgs.Count, 2)));
        }
        bldgs = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 3);
        if (bldgs.Count > 0) {
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_azure", 3, Mathf.Min(bldgs.Count, 2)));
        }
        // Always appended, so the quest has at least this step even when no guild islands are
        // found.
        steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "uncle", "mailboxes_done"));
        QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("quest_13_name_menu", fromIsland, fromTile, fromIsland, fromTile, 4000, 500, 5, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, steps.ToArray(), "mbx");
        return q;
    }

    public static Quest GenerateLetterQuest(int fromIsland, int fromTile, int targetIsland, int targetTile) {
        GameMap gameMap = Profile.getInstance().activeSession.currentMap;
        // Pays one gold per 8 map units of distance, with a floor of 100; for example, 1200 units
        // gives 150 and 400 units gives 100.
        int gold = Mathf.Max(100, (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, gameMap.islands[targetIsland].mapPos) / 8.0f));
        QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("letter_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, gold, 60, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
            new MultiLayerQuest.INTERMEDIATE_STEP[] { new MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", targetIsland, targetTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "", "") }, "");
        return q;
    }

    /// <summary>
    /// Requires all three statue lists to be non-empty, since each is indexed at [0] without a
    /// check. The passenger visits each statue's tile in turn and then returns to the origin.
    /// </summary>
    public static Quest GenerateIanQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> explorerStatue = session.currentMap.getIslandsWithBuilding("ixnenex_griette_explorer", -1);
        List<IslandMapStruct> merchantStatue = session.currentMap.getIslandsWithBuilding("ixnenex_griette_merchant", -1);
        List<IslandMapStruct> builderStatue = session.currentMap.getIslandsWithBuilding("ixnenex_griette_builder", -1);
        GameMap gameMap = session.currentMap;

        QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("quest_11_name", fromIsland, fromTile, fromIsland, fromTile, 600, 50, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
         new MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", explorerStatue[0].islandId, explorerStatue[0].GetFirstTileWithType("ixnenex_griette_explorer", false).tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "", ""),
         new MultiLayerQuest.INTERMEDIATE_STEP("merchant_statue_visit_quest_step", merchantStatue[0].islandId, merchantStatue[0].GetFirstTileWithType("ixnenex_griette_merchant", false).tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "", ""),
         new MultiLayerQuest.INTERMEDIATE_STEP("builder_statue_visit_quest_step", builderStatue[0].islandId, builderStatue[0].GetFirstTileWithType("ixnenex_griette_builder", false).tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "", ""),
         new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "", "") }, "ian");
        return q;
    }

    /// <summary>
    /// Picks one of three visit generators at random; a generator whose landmark is missing returns
    /// null, and that null is returned.
    /// </summary>
    public static Quest GenerateTravelQuest(int fromIsland, int fromTile, GameSession session) {
        GameMap gameMap = Profile.getInstance().activeSession.currentMap;
        QuestGenerator.Quest q = null;
        // Range with integer arguments excludes the upper bound, so only 0, 1 and 2 occur.
        switch (UnityEngine.Random.Range(0, 3)) {
            case 0: q = GenerateHandVisitQuest(fromIsland, fromTile, session); break;
            case 1: q = GenerateStatueVisitQuest(fromIsland, fromTile, session); break;
            case 2: q = GenerateCarrotVisitQuest(fromIsland, fromTile, session); break;
        }
        return q;
    }

    /// <summary>
    /// Returns null when no carrot building exists; otherwise the passenger visits the first carrot
    /// island at tile 0 and comes back.
    /// </summary>
    public static Quest GenerateCarrotVisitQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> carrotTiles = session.currentMap.getIslandsWithBuilding("ixnenex_carrot", -1);
        if (carrotTiles.Count > 0) {
            GameMap gameMap = session.currentMap;
            // One gold per 4 distance units, with no floor; for example, 600 units gives 150, and
            // the same island gives 0.
            int gold = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, carrotTiles[0].mapPos) / 4.0f);

            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("carrot_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, gold, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
             new MultiLayerQuest.INTERMEDIATE_STEP[] {
             new MultiLayerQuest.INTERMEDIATE_STEP("visit_carrot_quest_step", carrotTiles[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "carrot", "carrot_traveller_visit"),
             new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "", "") }, "");
            return q;
        }
        return null;
    }

    /// <summary>
    /// Requires at least one wisemen island. It adds a visit step only if that island is unvisited,
    /// then a delivery of 2 medicine to the origin.
    /// </summary>
    public static Quest GenerateAshMedicineQuest(int fromIsland, int fromTile, GameSession session) {
        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();
        List<IslandMapStruct> wisemen = session.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1);
        if (!wisemen[0].visited) {
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", wisemen[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "wiseman", "you_can_see_us_anytime"));
        }
        // Sized for 2 slots before the medicine is added with its maximum stack size.
        ResourceContainer rc = new ResourceContainer(2);
        rc.Add("res_medicine", 2, ResourceLoader.GetMaxStackSize("res_medicine"));
        steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_medicine_to_ash", fromIsland, fromTile, rc, "", ""));

        QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("quest_4_name_menu", fromIsland, fromTile, fromIsland, fromTile, 750, 125, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY, steps.ToArray(), "med");
        return q;
    }

    /// <summary>
    /// Finds a city island for the passenger and then the workshop step. It tries trade guild
    /// islands, then houses, then trade posts, each filtered by 3, and keeps the first island
    /// absent from the workshop list and without a shipshop tile.
    /// </summary>
    public static Quest GenerateYvoOraQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> cityWorkshops = session.currentMap.getIslandsWithBuilding(
            "ixnenex_ship_workshop",
            3);

        List<IslandMapStruct> cityGuilds = session.currentMap.getIslandsWithBuilding(
            "ixnenex_tradeguild", 3);

        // Tracks whether any pass succeeded; each later pass runs only if all earlier ones failed.
        bool found = false;
        IslandMapStruct cityIsle = null;
        for (int i = 0; i < cityGuilds.Count; i++) {
            if (!cityWorkshops.Contains(cityGuilds[i]) && !cityGuilds[i].HasTile("ixnenex_shipshop")) {
                cityIsle = cityGuilds[i];
                found = true;
                break;
            }
        }
        if (!found) {
            cityGuilds = session.currentMap.getIslandsWithBuilding(
            "ixnenex_house",
            3);
            for (int i = 0; i < cityGuilds.Count; i++) {
                if (!cityWorkshops.Contains(cityGuilds[i]) && !cityGuilds[i].HasTile("ixnenex_shipshop")) {
                    cityIsle = cityGuilds[i];
                    found = true;
                    break;
                }
            }
        }

        if (!found) {
            cityGuilds = session.currentMap.getIslandsWithBuilding(
            "ixnenex_tradepost",
            3);
            for (int i = 0; i < cityGuilds.Count; i++) {
                if (!cityWorkshops.Contains(cityGuilds[i]) && !cityGuilds[i].HasTile("ixnenex_shipshop")) {
                    cityIsle = cityGuilds[i];
                    found = true;
                    break;
                }
            }
        }

        // The final pass accepts any City-type island absent from the workshop list and without a
        // ship-workshop tile; if none exists, cityIsle stays null and the next statement throws.
        if (!found) {
            cityGuilds = session.currentMap.islands;
            for (int i = 0; i < cityGuilds.Count; i++) {
                if (cityGuilds[i].islandType == IslandMapStruct.IslandType.City && !cityWorkshops.Contains(cityGuilds[i]) && !cityGuilds[i].HasTile("ixnenex_ship_workshop")) {
                    cityIsle = cityGuilds[i];
                    found = true;
                    break;
                }
            }
        }
        QuestGenerator.MultiLayerQuest q = null;

        // Two steps: deliver the passenger to the chosen island, then the workshop step that costs
        // 20 wood and 8 stone and does not complete automatically.
        q = new MultiLayerQuest("quest_8_name_menu", fromIsland, fromTile, cityIsle.islandId, cityIsle.tiles.Count, 400, 100, 2, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
                new MultiLayerQuest.INTERMEDIATE_STEP[] { new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("deliver_ora", cityIsle.islandId, cityIsle.tiles.Count, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ora", "ora_are_we_there"),
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP(cityIsle.islandId, cityIsle.tiles.Count)}, "yv1");
        return q;
    }

    /// <summary>
    /// Builds a step list for the first sandpit island the player owns, or null if no sandpit
    /// island exists. Each missing piece adds a step, and a bottle delivery always closes the list.
    /// </summary>
    public static Quest GenerateAshIslandBuyQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> ashIslands = session.currentMap.getIslandsWithBuilding("ixnenex_sandpit", -1);
        if (ashIslands.Count > 0) {
            bool hasIslandKey = false, hasDiggingKey = false, hasForgeKey = false, hasWorkshopKey = false;
            // Only the first player-owned sandpit island is inspected; with none owned, all four
            // flags stay false.
            for (int i = 0; i < ashIslands.Count; i++) {
                if (ashIslands[i].ownership == IslandMapStruct.Ownership.ByPlayer) {
                    hasIslandKey = true;
                    hasDiggingKey = (ashIslands[i].GetFirstTileWithType("ixnenex_sand_digging", false) != null);
                    hasForgeKey = (ashIslands[i].GetFirstTileWithType("ixnenex_forge", false) != null);
                    hasWorkshopKey = (ashIslands[i].GetFirstTileWithType("ixnenex_tool_workshop", false) != null);
                    break;
                }
            }
            List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();

            // With no owned island, the buy step and all three build steps are added. For example,
            // an owned island with only a forge gets the digging and workshop steps plus the
            // delivery.
            if (!hasIslandKey) {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ISLAND_PURCHASE("buy_island_quest_name", "ixnenex_sandpit"));
            }
            if (!hasDiggingKey) {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_sand_digging"));
            }
            if (!hasForgeKey) {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_forge"));
            }
            if (!hasWorkshopKey) {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_tool_workshop"));
            }
            // A 2-slot container holding 10 bottles, delivered back at the origin.
            ResourceContainer rc = new ResourceContainer(2);
            rc.Add("res_bottle", 10, ResourceLoader.GetMaxStackSize("res_bottle"));
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_resources_to_ash", fromIsland, fromTile, rc, "ash", "ash_delivery_thankyou"));
            GameMap gameMap = session.currentMap;
            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("ash_build_building_quest_name", fromIsland, fromTile, fromIsland, fromTile, 2000, 500, 4, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER,
                steps.ToArray(), "sck");
            return q;
        }
        return null;
    }

    /// <summary>
    /// Null when no explorer statue exists; otherwise the passenger visits the statue's own tile
    /// and returns, paid by distance as in the carrot quest.
    /// </summary>
    public static Quest GenerateStatueVisitQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> explorerStatue = session.currentMap.getIslandsWithBuilding("ixnenex_griette_explorer", -1);
        if (explorerStatue.Count > 0) {
            GameMap gameMap = session.currentMap;
            int gold = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, explorerStatue[0].mapPos) / 4.0f);

            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("statue_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, gold, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
             new MultiLayerQuest.INTERMEDIATE_STEP[] {
             new MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", explorerStatue[0].islandId, explorerStatue[0].GetFirstTileWithType("ixnenex_griette_explorer", false).tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "", ""),
             new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "", "") }, "");
            return q;
        }
        return null;
    }

    /// <summary>
    /// Null when no hands building exists; the visit targets tile 0 of the first such island,
    /// unlike the statue quest's tile lookup.
    /// </summary>
    public static Quest GenerateHandVisitQuest(int fromIsland, int fromTile, GameSession session) {
        List<IslandMapStruct> handsTiles = session.currentMap.getIslandsWithBuilding("ixnenex_hands", -1);
        if (handsTiles.Count > 0) {
            GameMap gameMap = session.currentMap;
            int gold = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, handsTiles[0].mapPos) / 4.0f);

            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("hand_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, gold, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
             new MultiLayerQuest.INTERMEDIATE_STEP[] {
             new MultiLayerQuest.INTERMEDIATE_STEP("visit_hands_quest_step", handsTiles[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "", ""),
             new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "", "") }, "");
            return q;
        }
        return null;
    }

    /// <summary>
    /// Wraps a single delivery step at the target. The rewards scale with item count, amounts and
    /// each item's base price according to complexity.
    /// </summary>
    public static Quest GenerateFetchQuest(int fromIsland, int fromTile, int targetIsland, int targetTile, COMPLEXITY complexity, ResourceContainer.StoredItem[] requiredItems) {
        GameMap gameMap = Profile.getInstance().activeSession.currentMap;
        // Base pay per item entry: 20 gold and 35 experience. With no entries the result is 0
        // gold, 0 experience and 1 ticket.
        int gold = 20 * requiredItems.Length, exp = 35 * requiredItems.Length, tix = 1;
        ResourceContainer rc = new ResourceContainer(requiredItems.Length * 2);
        for (int i = 0; i < requiredItems.Length; i++) {
            ResourceLoader.Resource res = ResourceLoader.activeLoader.GetResource(requiredItems[i].key);
            // For example, one entry priced 5 with amount 3 pays 20+30=50 gold and 38 experience
            // on BASIC; on MEDIUM it pays 20+34=54 gold (33.75 rounded) and 41 experience.
            switch (complexity) {
                case COMPLEXITY.BASIC:
                    gold += ((res.basePriceBronzeCoins * 2) * requiredItems[i].amount); exp += 1 * requiredItems[i].amount;
                    break;
                case COMPLEXITY.MEDIUM:
                    gold += Mathf.RoundToInt((res.basePriceBronzeCoins * 2.25f) * requiredItems[i].amount); exp += (requiredItems[i].amount * 2);
                    tix = 2;
                    break;
                case COMPLEXITY.ADVANCED:
                    gold += Mathf.RoundToInt((res.basePriceBronzeCoins * 2.5f) * requiredItems[i].amount); exp += (requiredItems[i].amount * 3);
                    tix = 3;
                    break;
            }
            // Each entry goes in with its own maximum stack size; the container allows two slots
            // per entry.
            rc.Add(requiredItems[i].key, requiredItems[i].amount, ResourceLoader.GetMaxStackSize(requiredItems[i].key));
        }
        QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("resource_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, gold, exp, tix, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
            new MultiLayerQuest.INTERMEDIATE_STEP[] { new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("resource_delivery_quest_name", targetIsland, targetTile, rc, "", "") }, "");
        return q;
    }

    /// <summary>
    /// Null without a musician statue; otherwise a one-visit quest to tile 0 of that island paying
    /// 100 gold, 25 experience and no tickets.
    /// </summary>
    public static Quest GenerateLastGrietteQuest(int fromIsland, int fromTile) {
        List<IslandMapStruct> grietteIsland = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_griette_musician", -1);
        if (grietteIsland.Count > 0) {
            GameMap gameMap = Profile.getInstance().activeSession.currentMap;

            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("new_island_discovery_quest_name", fromIsland, fromTile, grietteIsland[0].islandId, 0, 100, 25, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
         new MultiLayerQuest.INTERMEDIATE_STEP[] {
             new MultiLayerQuest.INTERMEDIATE_STEP("visit_new_island_step", grietteIsland[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "", "") }, "gr4");
            return q;
        }
        return null;
    }

    /// <summary>
    /// Null when no shipshop island exists. The target island stays 0 if none of them has an
    /// abandoned ship.
    /// </summary>
    public static Quest GenerateShipWreckQuest(int fromIsland, int fromTile) {
        List<IslandMapStruct> shipWrecks = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_shipshop", -1);
        int targetIsland = 0;
        // Does not stop at the first match, so the last abandoned ship in the list sets the
        // target.
        for (int i = 0; i < shipWrecks.Count; i++) {
            ShipVendorTileStruct ship = shipWrecks[i].GetFirstTileWithType("ixnenex_shipshop", true) as ShipVendorTileStruct;
            if (ship.abandoned) {
                targetIsland = shipWrecks[i].islandId;
            }
        }

        // The single step returns passengers to the chosen island's tile 0.
        if (shipWrecks.Count > 0) {
            QuestGenerator.MultiLayerQuest q = new MultiLayerQuest("quest_15_name", fromIsland, fromTile, targetIsland, 0, 350, 25, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
             new MultiLayerQuest.INTERMEDIATE_STEP[] { new MultiLayerQuest.INTERMEDIATE_STEP("transport_people_to", targetIsland, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "", "")}, "swq");
            return q;
        }
        return null;
    }


    /// <summary>
    /// Visits up to 8 random inhabited houses, then the first wisemen island, then reports back at
    /// the origin, giving 2 to 10 steps. Each house island's first house tile must be a
    /// HouseTileStruct.
    /// </summary>
    public static Quest GenerateIraTalesQuest(int fromIsland, int fromTile) {
        List<IslandMapStruct> houses = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_house", -1);
        Util.ShuffleList(ref houses);
        List<IslandTileStruct> resHouses = new List<IslandTileStruct>();
        int i = 0;
        // Stops after 8 accepted houses or at the end of the shuffled list, whichever comes first;
        // abandoned houses are skipped without counting.
        for (; resHouses.Count < 8 && i < houses.Count; i++) {
            IslandTileStruct house = houses[i].GetFirstTileWithType("ixnenex_house", false);
            if (!(house as HouseTileStruct).abandoned) {
                resHouses.Add(house);
            }
        }
        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();
        for (i = 0; i < resHouses.Count; i++) {
            steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", resHouses[i].islandId, resHouses[i].tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "ira", "quest_16_intermediate_1"));
        }
        // Reuses the list for wisemen islands, and at least one must exist because [0] is read
        // without a check.
        houses = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1);
        steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", houses[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "ira", "quest_16_intermediate_2"));
        // The final step returns Ira to the origin tile, which is also the quest's final target.
        steps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ira", "quest_16_return_menu"));

        return new MultiLayerQuest("quest_16_name_menu", fromIsland, fromTile, fromIsland, fromTile, 1250, 150, 5, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
          steps.ToArray(), "ira");
    }
}
