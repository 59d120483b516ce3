/*
 * Offers a sell-items dialog option once the Greeting quest is finished and the boat's inventory
 * is not empty. Choosing the option converts every stack to money at its item's base value,
 * announces the change and empties the inventory.
 */
using UnityEngine;
using NorviVan.UI;

namespace NorviVan
{
    public class Luna : MonoBehaviour, DialogActionProvider
    {
        public static void SellItems(ItemContainer items)
        {
            int changeSum = 0;

            foreach(var i in items.currentItems)
            {
                // Each stack earns its base value for every item in it.
                changeSum += SceneControls.current.itemDB.GetItem(i.key).baseValue * i.amount;
            }

            // Without an active session the items are still cleared, but no money is added.
            var session = Profile.getInstance().activeSession;
            if(session != null)
            {
                MoneyChangeEvent evtData;

                evtData.oldValue = session.money;

                session.money += changeSum;

                // Sound and MoneyChangeEvent happen only when money rose; e.g. 3 items worth 5 and
                // 2 worth 10 give 35.
                if(changeSum > 0)
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.cashGained);
                    evtData.newValue = session.money;
                    ObserverEngine.SendEventG<MoneyChangeEvent>(null, evtData);
                }
            }
            items.Clear();
        }

        public void GetDialogActions(string character, DialogActions result)
        {
            bool active = false;
            {
                // A missing Greeting state leaves the option inactive.
                var gstate = QuestRunner.current.States.GetState("Greeting");

                if (gstate != null)
                {
                    active = gstate.progress == QuestState.State.Finished;
                }
            }

            // The lambda captures this container, so the sale uses whatever it holds when the
            // option is chosen, not when the menu was built.
            ItemContainer inventory = SceneControls.current.boat.GetComponent<Inventory>().items;
            if(inventory.Empty())
            {
                active = false;
            }

            if(active)
            {
                result.AddMenuAction(new DialogActions.DialogAction
                {
                    message = TranslationHandler.Translate("luna.sell_items"),
                    action = () => { SellItems(inventory); },
                    isExplicit = true
                });
            }
        }
    }
}
