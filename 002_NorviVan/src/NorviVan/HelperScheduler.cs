/*
 * Drives helper boats through a gather cycle: move to a random harvestable building, collect, and
 * once the inventory is full return home and sell. Helpers and buildings register through observer
 * events, and scene helpers not yet registered are picked up one step after Awake. Each helper has
 * a HelperConfig whose state, target and countdown Update advances every frame, moving the boat
 * only along x.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace NorviVan
{
    class HelperConfig
    {
        public HelperBoat helper;
        public Vector3 target;
        public HelperState state;
        public HarvestableBuilding targetBuilding;
        /// <summary>
        /// Countdown in seconds, lowered in every state each frame; read by Gathering and Waiting.
        /// </summary>
        public float time;
    }

    public class HelperScheduler : SingletonTemplate<HelperScheduler>
    {
        /// <summary>
        /// Seconds a helper stays in Gathering after reaching a building.
        /// </summary>
        const float GATHER_TIME = 0.8f;

        List<HelperConfig> helpers = new List<HelperConfig>();
        List<HarvestableBuilding> buildings = new List<HarvestableBuilding>();

        private void Awake()
        {
            ObserverEngine.instance.AddListener<HelperAddEvent>(OnAddHelper);
            ObserverEngine.instance.AddListener<HarvestableBuildingAddEvent>(OnAddHarvestableBuilding);
            // object spawning manager is not initialized while awaiting in Start
            Util.RunNext(this, () => { GatherSceneHelpers(); });
        }

        void GatherSceneHelpers()
        {
            // Skips boats already registered through HelperAddEvent so none is added twice.
            foreach (var helper in FindObjectsOfType<HelperBoat>())
            {
                bool found = false;
                foreach (var config in helpers)
                {
                    if (config.helper == helper)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    AddHelper(helper);
                }
            }
        }

        /// <summary>
        /// Tries up to 20 random buildings that accept HELP. If none is found, the helper waits;
        /// with an empty list it waits as well.
        /// </summary>
        bool ChooseTarget(HelperConfig config)
        {
            HarvestableBuilding targetBuilding = null;
            // Picks at random with replacement, so the 20 tries may repeat a building or miss the
            // only matching one.
            for (var iterations = 20; targetBuilding == null && iterations > 0 && buildings.Count > 0; iterations--)
            {
                targetBuilding = buildings.RandomElement();
                if((targetBuilding.GetComponent<Interactable>().mask & InteractableConstants.WATER_HELPER) == 0)
                    targetBuilding = null;
            }
            if (targetBuilding == null)
            {
                // A failed pick leaves time as is; coming from Moving or Gathering it is already
                // negative, so Waiting retries on the next frame and then pauses 1 second between
                // tries.
                config.state = HelperState.Waiting;
                return false;
            }
            // Only x is taken from the building; the helper keeps its own y and z.
            config.target = config.helper.transform.position;
            config.target.x = targetBuilding.transform.position.x;
            config.targetBuilding = targetBuilding;
            config.state = HelperState.Moving;
            return true;
        }

        void EmptyInventory(HelperConfig config)
        {
            var helper = config.helper;
            // Hands all carried items to Luna.SellItems.
            Luna.SellItems(helper.GetComponent<Inventory>().items);
        }

        void GoBack(HelperConfig config)
        {
            var helper = config.helper;
            config.target = helper.transform.position;
            if (helper.home)
            {
                config.target.x = helper.home.transform.position.x;
            }
            else
            {
                // Without a home the boat heads to x = 0.
                config.target.x = 0;
            }
            config.targetBuilding = null;
            config.state = HelperState.Moving;
        }

        void Update()
        {
            foreach (var config in helpers)
            {
                var helper = config.helper;
                var deltaX = config.target.x - helper.transform.position.x;
                config.time -= Time.deltaTime;
                if (config.state == HelperState.Moving)
                {
                    // Arrival means within 3 units on x (squared distance under 9).
                    if (deltaX * deltaX < 9)
                    {
                        // A building target means gather; no target means the boat came home, so
                        // it sells and picks the next building.
                        if (config.targetBuilding != null)
                        {
                            // An empty building still costs the full gather time but adds nothing.
                            if(config.targetBuilding.count > 0)
                                helper.Collect();
                            config.time = GATHER_TIME;
                            config.state = HelperState.Gathering;
                        }
                        else
                        {
                            EmptyInventory(config);
                            ChooseTarget(config);
                        }
                    }
                    else
                    {
                        // Speed eases from 0.05 near the target to 1 at 20 units or more: at 10
                        // units SmoothStep gives 0.525.
                        var move = Mathf.SmoothStep(0.05f, 1, Mathf.Abs(deltaX) / 20);
                        helper.SetMove(new Vector2(move * Mathf.Sign(deltaX), 0));
                    }
                }
                else if (config.state == HelperState.Gathering)
                {
                    if (config.time < 0)
                    {
                        if (helper.GetComponent<Inventory>().items.Full())
                        {
                            GoBack(config);
                        }
                        else
                        {
                            ChooseTarget(config);
                        }
                    }
                }
                else if (config.state == HelperState.Waiting)
                {
                    if (config.time < 0)
                    {
                        // Retries once a second while no building qualifies.
                        if (!ChooseTarget(config))
                            config.time = 1;
                    }
                }
            }
        }

        void AddHelper(HelperBoat helper)
        {
            // A new helper starts Moving toward its own position with no building, so on its first
            // Update it arrives at once, sells its inventory and chooses a target.
            var config = new HelperConfig
            {
                helper = helper,
                target = helper.transform.position,
                state = HelperState.Moving
            };
            helpers.Add(config);
        }

        void RemoveHelper(HelperBoat helper)
        {
            // Removes every config for that boat.
            helpers.RemoveAll(config => config.helper == helper);
        }

        void OnAddHelper(System.Object sender, HelperAddEvent ev)
        {
            if (ev.removed)
            {
                RemoveHelper(ev.helper);
            }
            else
            {
                AddHelper(ev.helper);
            }
        }

        void OnAddHarvestableBuilding(System.Object sender, HarvestableBuildingAddEvent ev)
        {
            // The list allows duplicates; a building added twice is picked more often and needs
            // two removals.
            if (ev.removed)
                buildings.Remove(ev.building);
            else
                buildings.Add(ev.building);
        }
    }
}
