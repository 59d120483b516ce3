/*
 * Lists the upgrades that can still be bought and buys the selected one. Each menu open rebuilds
 * the rows from the session's upgrade levels, skipping upgrades already at their maximum.
 * OnSubmitUpgrade checks the selected row's cost against the session money. If there is enough, it
 * deducts the cost, raises the level, sends UpgradeChanged and MoneyChangeEvent, and rebuilds the
 * list; otherwise it plays the error sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class UpgradeMenu : MonoBehaviour, IMenuEventHandler
    {
        public FishingUpgrades upgrades;

        public DataItemContainer itemContainer;

        public SelectedChildTracker container;
        
        private void RefreshContent()
        {
            var session = Profile.GetSession().upgrades;
            var items = new List<object>();
            foreach (var u in upgrades.upgrades)
            {
                Debug.Log($"upgrade state {u.upgrade.id}, {session.CurrentUpgradeLevel(u.upgrade.id)}");
                int level = session.CurrentUpgradeLevel(u.upgrade.id);
                // An upgrade at level 2 with maxValue 3 is listed; once it reaches level 3 it
                // drops out.
                if (level < u.upgrade.maxValue)
                {
                    UpgradeDisplayData data;
                    data.item = u.upgrade;
                    data.currentLevel = level;
                    items.Add(data);
                }
            }

            itemContainer.SetData(items);
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            switch (ev.type)
            {
                case MenuEvent.Type.Open:
                    RefreshContent();
                    break;
                case MenuEvent.Type.Closed:
                    break;
            }
        }

        public void OnSubmitUpgrade()
        {
            var child = container.CurrentSelectedChild;
            var item = child?.GetComponent<UpgradeItem>();
            // With no selected row, a row without an UpgradeItem, or data with no item, nothing
            // happens.
            if (item == null || item.GetItem().item == null) return;

            var data = item.GetItem();

            var session = Profile.GetSession();
            var cost = data.item.GetCost(data.currentLevel);
            if (session.money >= cost)
            {
                MoneyChangeEvent changeEvent;
                // The old money is captured before the deduction so that the event carries both
                // values.
                changeEvent.oldValue = session.money;
                session.money -= cost;
                
                session.upgrades.IncreaseUpgrade(data.item);
                ObserverEngine.SendEventG(this,
                    new UpgradeChanged()
                    {
                        upgradeId = data.item.id, level = session.upgrades.CurrentUpgradeLevel(data.item.id)
                    });

                changeEvent.newValue = session.money;
                ObserverEngine.SendEventG(this, changeEvent);
                // Rebuilding the list shows the new price and removes an upgrade that has just
                // reached its maximum.
                RefreshContent();
            }
            else
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.errorSound, 1,1,1, true, false, false,false, 0.1f);
                Debug.Log("Not enough money");
            }
        }
    }
}
