/*
 * Removable debris that the player clears by holding interact. OnStartInteract checks there is
 * room for the rewarded item; Update then fills a progress bar until cleanupTime has passed and
 * calls CleanupThis, and OnStopInteract cancels. Cleanup adds one item to an inventory, records
 * the item, plays effects, adds the UniqueId to the session's removedDebris set, deactivates the
 * object and raises DebrisRemoved. Start deactivates debris whose id is already in removedDebris.
 */
using System.IO;
using System.Linq;

using UnityEngine;
using NorviVan.UI;

namespace NorviVan
{
    [RequireComponent(typeof(UniqueId))]
    public class Debris : MonoBehaviour, IInteractableConsumer, IHoldInteractionConsumer
    {
        /// <summary>
        /// The inspector limits this to 0.001–30 seconds; Update divides by it.
        /// </summary>
        [Range(0.001f, 30)]
        public float cleanupTime = 1f;
        /// <summary>
        /// An empty itemId means clearing gives no item and skips all inventory checks.
        /// </summary>
        public string itemId = "";

        private float startTime;
        private bool cleaning = false;
        public GameObject debrisDeathEffect;

        public AudioClip[] possibleDebrisClearSounds;

        /// <summary>
        /// Stored when the hold starts and used when the timer completes, which happens in a later
        /// frame.
        /// </summary>
        private GameObject interactor;

        public void OnInteract(InteractionEvent eventData)
        {
        }

        private void CleanupThis(GameObject interactor)
        {
            if (itemId != "")
            {
                Inventory inventory = interactor.GetComponent<Inventory>();
                // Falls back to the boat's inventory when the interactor has none.
                if (inventory == null)
                    inventory = SceneControls.current.boat.GetComponent<Inventory>();

                var item = SceneControls.current.itemDB.GetItem(itemId);
                if (item == null)
                {
                    Debug.LogWarning("Missing item");
                    // Returning here leaves the debris active and unrecorded, so it can be cleared
                    // again later.
                    return;
                }

                int added = inventory.items.AddAsMuchAsPossible(item, 1);
                // A full inventory also leaves the debris in place and raises InventoryFullEvent
                // instead.
                if (added == 0)
                {
                    ObserverEngine.SendEventG<InventoryFullEvent>(this, null);
                    return;
                }

                Profile.GetSession().AddItemCollectedHistory(item.id, added);

                UIFlyingEffects.instance.ShowItemObtained(interactor.transform.position, item);

                GameObject deathObject = IxnenexPoolManager.Create(debrisDeathEffect, transform.position, Quaternion.identity);
                SpriteRenderer r = GetComponent<SpriteRenderer>();
                // The death effect is drawn one sorting order above the debris, on the same layer;
                // the clear sound plays only in this branch.
                if (r != null)
                {
                    SpriteRenderer deathR = deathObject.GetComponent<SpriteRenderer>();
                    
                    deathR.sortingOrder = r.sortingOrder + 1;
                    deathR.sortingLayerID = r.sortingLayerID;

                    MusicHandler.currentHandler.PlayRandomizedAudio(possibleDebrisClearSounds, 0.95f, 1.0f);
                }
            }

            // Recording the id is what lets Start deactivate this debris in a later load.
            Profile.GetSession().removedDebris.Add(GetComponent<UniqueId>().id);
            SetHidden(true);

            ObserverEngine.SendEventG<DebrisRemoved>(this, null);
        }

        void Start()
        {
            if (Profile.GetSession().removedDebris.Contains(GetComponent<UniqueId>().id))
            {
                SetHidden(false);
            }
        }

        public void SetHidden(bool hidden)
        {
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if (cleaning)
            {
                // Elapsed seconds drive the bar; for example, with cleanupTime 2, after 0.5 s t is
                // 0.25, and cleanup fires on the first frame where time exceeds 2.
                float time = Time.time - startTime;
                float t = time / cleanupTime;
                UIFlyingEffects.instance.ShowProggressBar(t);
                if (time > cleanupTime)
                {
                    // Clearing the flag before CleanupThis makes cleanup run only once per hold.
                    cleaning = false;
                    UIFlyingEffects.instance.HideProgressBar();
                    CleanupThis(interactor);
                }
            }
        }

        /// <summary>
        /// Room is checked in the boat's inventory; with an empty itemId gathering is always
        /// allowed.
        /// </summary>
        private bool CanGather()
        {
            Inventory inventory = SceneControls.current.boat.GetComponent<Inventory>();
            var item = SceneControls.current.itemDB.GetItem(itemId);

            return itemId == "" || (item != null && inventory.items.RemainingItemSpace(item) > 0);
        }

        public void OnStartInteract(InteractionEvent eventData)
        {
            // The start time is recorded even when gathering is refused.
            startTime = Time.time;

            if (CanGather())
            {
                cleaning = true;
                interactor = eventData.interactor;
            }
            else
            {
                ObserverEngine.SendEventG<InventoryFullEvent>(this, null);
            }
        }

        public void OnStopInteract(InteractionEvent eventData)
        {
            cleaning = false;
            UIFlyingEffects.instance.HideProgressBar();
        }
    }

    internal class DebrisRemoved { }
}
