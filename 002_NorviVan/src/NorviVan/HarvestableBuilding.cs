/*
 * Regenerates a stock of one item over time and hands it over on interaction. Update adds
 * addAmount every addTime seconds, capped at maxCount, while OnInteract moves as much stock as
 * fits into an inventory and restarts the countdown. The required Interactable is enabled only
 * while count is above zero, so an empty building cannot be interacted with. Enabling and
 * disabling send a HarvestableBuildingAddEvent that announces the building's arrival or removal.
 */
using NorviVan.UI;
using Rewired.Utils.Classes.Data;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan
{
    [RequireComponent(typeof(Interactable))]
    public class HarvestableBuilding : MonoBehaviour, IInteractableConsumer
    {
        public string itemId;
        public int count;
        public int maxCount = 1;
        public int addAmount = 1;
        public float addTime = 5.0f;

        /// <summary>
        /// Seconds left until the next refill; reset to addTime after each refill and after each
        /// harvest.
        /// </summary>
        private float remainingTime;

        Interactable interactable;
        private void OnEnable()
        {
            interactable = GetComponent<Interactable>();
            UpdateInteractable();

            ObserverEngine.SendEventG<HarvestableBuildingAddEvent>(this, new HarvestableBuildingAddEvent
            {
                building = this,
                removed = false
            });
        }
        private void OnDisable()
        {
            ObserverEngine.SendEventG<HarvestableBuildingAddEvent>(this, new HarvestableBuildingAddEvent
            {
                building = this,
                removed = true
            });
        }
        void UpdateInteractable()
        {
            // Called after every change to count so interaction is offered only while there is
            // something to take.
            interactable.enabled = count > 0;
        }
        bool IsPlayer(GameObject obj)
        {
            // The result only affects how the obtained-item effect is shown, not where the items
            // go.
            return obj == SceneControls.current.boat.gameObject || obj == SceneControls.current.playerOnTheGround.gameObject;
        }
        public void OnInteract(InteractionEvent eventData)
        {
            Inventory inventory = eventData.interactor.GetComponent<Inventory>();

            bool isPlayer = IsPlayer(eventData.interactor);

            // Interactors without an Inventory of their own fill the boat's inventory instead.
            if (inventory == null)
            {
                inventory = SceneControls.current.boat.GetComponent<Inventory>();
            }

            ItemDescription item = SceneControls.current.itemDB.GetItem(this.itemId);

            if (item == null)
            {
                Debug.LogWarning("Missing item");
                return;
            }

            // Partial adds happen: with count 3 and room for 2, added is 2, one unit stays in the
            // building and InventoryFullEvent is sent.
            int added = inventory.items.AddAsMuchAsPossible(item, count);

            if (added < count)
            {
                ObserverEngine.SendEventG<InventoryFullEvent>(this, null);
            }
            Profile.GetSession().AddItemCollectedHistory(item.id, added);
            count -= added;
            UpdateInteractable();
            // Harvesting restarts the countdown, so a refill never comes sooner than addTime after
            // a pick.
            remainingTime = addTime;

            UIFlyingEffects effs = UIFlyingEffects.instance;
            // Effect and sound play only when something was actually taken.
            if (added > 0)
            {
                effs.ShowItemObtained(eventData.interactor.transform.position, item, isPlayer);

                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.itemPicked);
            }
        }


        void Start()
        {
            remainingTime = addTime;
            // Start discards the serialized count, so the first unit arrives addTime seconds after
            // the scene starts.
            count = 0;
        }

        // Update is called once per frame
        void Update()
        {
            remainingTime -= Time.deltaTime;

            if (remainingTime < 0)
            {
                // Example: maxCount 1, addAmount 1, count 1 keeps count at 1, yet the countdown
                // still resets.
                count = Mathf.Min(maxCount, count + addAmount);
                UpdateInteractable();
                remainingTime = addTime;
            }
        }
    }
}
