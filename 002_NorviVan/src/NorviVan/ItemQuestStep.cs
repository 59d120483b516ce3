/*
 * Defines a quest step completed by handing a number of matching items to a receiver character.
 * While the step is active, its Activity recounts matching items in the boat's inventory whenever
 * that container changes, and stores a pending progress value capped at the needed count. When the
 * player talks to the receiver, a give-items menu action is offered; choosing it removes the
 * items, clears the pending value and adds the delivered amount to the step flag. Activation
 * registers the dialog provider and the inventory listener, and cleanup removes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine.Events;

namespace NorviVan {
	[Serializable]
	public class ItemQuestStep : QuestStep {
		[XmlAttribute]
		public string itemId;

		[XmlAttribute]
		public ItemDescription.Type itemType;

		[XmlAttribute]
		public string receiver;

		[XmlAttribute]
		public int count = 1;

		public bool acceptSales;

		public override long CountNeeded => count;

		public override QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig) {
			return new Activity(runner, activeStepConfig);
		}

		/// <summary>
		/// Used when no short or long description is set: a specific itemId takes precedence over
		/// itemType, and any non-fish type falls back to the generic label.
		/// </summary>
		private string DefaultMessage() {
			if (itemId != null) {
				return TranslationHandler.Translate(itemId);
			} else if (itemType == ItemDescription.Type.Fish) {
				return TranslationHandler.Translate("item.fish");
			} else {
				return TranslationHandler.Translate("item.other");
			}
		}

		bool AcceptSales {
			get {
				// True when sales are explicitly accepted or when the step has no receiver; only
				// then does OnActivated subscribe to ItemGivenEvent.
				return acceptSales || receiver == null;
			}
		}

		public override string ShortDescription {
			get {
				if (shortDescription == null) return DefaultMessage();
				else return base.ShortDescription;
			}
		}
		public override string LongDescription {
			get {
				if (longDescription == null) return DefaultMessage();
				else return base.LongDescription;
			}
		}

		private class Activity : QuestActivityWithStep<ItemQuestStep>, DialogActionProvider {
			private DialogTextStep[] comeBackMessage;

			public Activity(QuestRunner runner, ActiveStepDescription step) : base(runner, step) {
			}

			private bool IsQuestItem(ItemDescription item) {
				// A set itemId matches only that exact item; otherwise Type.Any matches every item
				// and other types must match exactly.
				if (Step.itemId != null)
					return item.id == Step.itemId;
				else
					return Step.itemType == ItemDescription.Type.Any || item.type == Step.itemType;
			}

			public override void OnActivated(bool previousFinished) {
				if (Step.AcceptSales) {
					ObserverEngine.instance.AddListener<ItemGivenEvent>(OnItemGiven);
				}
				comeBackMessage = new[] { new DialogTextStep { character = Step.receiver, text = "quest.come_back_with_rest" } };

				runner.AddDialogProvider(this);

				// Computing pending progress here makes items already held at activation count,
				// before any container change fires.
				UpdatePendingItems();
				GetTargetInventory().items.onContainerChanged.AddListener(UpdatePendingItems);
			}

			private void OnItemGiven(object o, ItemGivenEvent ev) {
            }

			public override void OnCleanup() {
				if (Step.AcceptSales) {
					ObserverEngine.instance.RemoveListener<ItemGivenEvent>(OnItemGiven);
				}
				runner.RemoveDialogProvider(this);

				base.OnCleanup();
				GetTargetInventory().items.onContainerChanged.RemoveListener(UpdatePendingItems);
			}

			int CountQuestItems(ItemContainer items, ItemDB itemInfo) {
				int itemCount = 0;
				// Entries whose key is not found in the item database are skipped rather than
				// counted.
				foreach (var item in items.currentItems) {
					var info = itemInfo.GetItem(item.key);
					if (info != null && IsQuestItem(info)) {
						itemCount += item.amount;
					}
				}
				return itemCount;
			}
			void RemoveItems(ItemContainer items, int count) {
				// Matching keys are collected first so removal does not change currentItems while
				// it is being enumerated; each id then gives up to the remaining count, stopping
				// once it reaches zero.
				List<string> ids = new List<string>();
				foreach (var item in items.currentItems) {
					var info = LevelData.current.items.GetItem(item.key);
					if (info != null && IsQuestItem(info)) {
						ids.Add(item.key);
					}
                }

				foreach (var id in ids) {
					var removeCount = Math.Min(count, items.AmountAvailable(id));
					items.RemoveItem(id, removeCount);
					count -= removeCount;
					if (count <= 0) return;
				}
            }

			private Inventory GetTargetInventory() {
				return SceneControls.current.boat.GetComponent<Inventory>();
			}
			// Updates the pending progress from the quest items currently in the inventory
			void UpdatePendingItems() {
				var state = runner.States.GetOrAddQuestState(quest);
				var prevFlag = state.GetFlag(step.stepId);

				// don't recompute the pending count if we have already given enough
				// items.
				if (prevFlag >= step.CountNeeded) return;

				// Example: count 5, flag 2 and 4 matching items give pending min(5, 6) = 5; with
				// no matching items, pending resets to 0.
				var curItemCount = CountQuestItems(GetTargetInventory().items, LevelData.current.items);

				var nextItemCount = 0L;

				if (curItemCount > 0) {
					nextItemCount = Math.Min(step.CountNeeded, curItemCount + prevFlag);
				}
				runner.SetPendingFlag(quest, state, step.stepId, nextItemCount);
            }

			public void GetDialogActions(string character, DialogActions result) {
				if (Step.receiver == character) {
					var inventory = GetTargetInventory();
					var countAvailable = CountQuestItems(inventory.items, LevelData.current.items);
					var state = runner.States.GetOrAddQuestState(quest);
					// remaining and countAvailable are captured when the menu is built, and the
					// callback uses those values. Example: count 5, progress 1 and 2 items give
					// remaining 4; the callback removes 2, sets the flag to 3, and the come-back
					// dialog is attached.
					var currentProgress = (int)state.GetFlag(step.stepId);
					var remaining = Step.count - currentProgress;
                    UnityAction callback = () => {
						var consumeCount = Math.Min(remaining, countAvailable);
						RemoveItems(inventory.items, consumeCount);
						runner.SetPendingFlag(quest, state, step.stepId, 0);
						runner.SetFlag(quest, step.stepId, consumeCount + currentProgress);
						if (consumeCount == remaining) {
							UnityEngine.Debug.Log("all given");
						}
                    };

					// No action is offered without matching items; a shortfall adds the come-back
					// dialog, and enough items give a plain action.
					if (countAvailable == 0) {
						return;
					} else if (countAvailable < remaining) {
						result.menuActions.Add(new DialogActions.DialogAction() {
							message = TranslationHandler.Translate("quest.give_items"),
							dialog = comeBackMessage,
							action = callback
						});
                    } else {
						result.menuActions.Add(new DialogActions.DialogAction() {
							message = TranslationHandler.Translate("quest.give_items"),
							action = callback
						});
					}
				}
			}
		}
	}
}
