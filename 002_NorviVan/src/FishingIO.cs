/*
 * Runs the boat fishing minigame from the moment a fishing spot is chosen until the session ends.
 * It listens for fishing events on ObserverEngine. On Preparing it picks a fish, checks inventory
 * space, builds the rules from owned upgrades, initializes FishingProcess and pushes itself onto
 * input focus. Each Update it reads input, steps the process, and advances its state machine: the
 * boat moves beside the spot, waits for the cast to go idle, runs a timed catch phase, and then
 * runs the process until it wins or loses. A win celebrates and adds the fish to inventory; both
 * outcomes end with a Finished event, which removes input focus.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using NorviVan;
using NorviVan.UI;
using System;
using Rewired;

public class FishingIO : MonoBehaviour, InputFocusManager.IInputConsumer
{
    /// <summary>
    /// Broadcast through ObserverEngine. A Preparing event carries the spot to fish at; Started and
    /// Finished are sent by this class without a spot.
    /// </summary>
    public struct Event
    {
        public enum Type
        {
            Preparing,
            Started,
            Finished,
        }

        public Type type;
        public FishingSpot fishingSpot;

        public Event(Type type, FishingSpot fishingSpot = null)
        {
            this.type = type;
            this.fishingSpot = fishingSpot;
        }
    }

    /// <summary>
    /// Session flow: MovingBoat, then Throwing, then Catching, then Fishing, then either Celebrate
    /// (win) or Finishing (loss or cancel).
    /// </summary>
    private enum State
    {
        Nothing,
        MovingBoat,
        Throwing,
        Catching, 
        Fishing,
        Celebrate,
        Finishing,
    }

    private BoatPlayer boat;
    [Header("UI")]
    public FishingUI ui;
    public FishingUI alternativeUi;
    public FishingUI originalUi;
    public GameObject touchControls;
    public FishBanner firstTimeBanner;
    public GameObject fishPrefab;

    [Header("Static data")]
    public FishDB fishDB;
    public ItemDB itemDB;
    public FishingUpgrades upgrades;
    public bool debugFastCatch = false;
    private GameObject fishingFloat;
    private FishingSpot fishingSpot;

    private FishDescription currentFish;
    private FishingProcess.Rules rules;

    private FishingProcess fishingProcess = new FishingProcess();
    /// <summary>
    /// Input strength fed into the process. In Flap mode it is reset to 0 after every Step, so
    /// SetCommand's max builds up fresh for each step.
    /// </summary>
    private float currentCommand = 0;
    /// <summary>
    /// Time.time when the Catching phase began; it drives the catch-phase fish swing and the
    /// catchTimeout check.
    /// </summary>
    private float startingTime;
    public FishingProcess.GameMode gameMode = FishingProcess.GameMode.Flap;

    private bool readInput = false;
    private Player inputHandler;

    [Header("Game mechanics")]
    public float FISHING_DISTANCE = 80;
    public float baseFishingStrength = 1f;
    public float catchTimeout = 6;
    public float catchPhaseFishSpeed = 0.5f;

    private State state = State.Nothing;
    private float targetPosition;

    private const float CLOSE_ON_ANY_DELAY = 1.3f;
    /// <summary>
    /// Becomes true CLOSE_ON_ANY_DELAY seconds after a catch; from then on, any button ends the
    /// celebration through HandleInput.
    /// </summary>
    private bool closeOnAnyButton;

    /// <summary>
    /// Auto-finish timer for a repeat catch. It is null on a first-time catch, which waits for a
    /// button press instead.
    /// </summary>
    private Coroutine endingWaitCoroutine;

    private const float FISHING_SOUND_INTERVAL = 0.1f;
    private float lastSoundTime;
    /// <summary>
    /// -1 means no reel sound channel is currently held.
    /// </summary>
    private int soundChannel = -1;

    // Start is called before the first frame update
    void Start()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener<Event>((EventHandler<Event>)OnFishingEvent);
        itemDB.InitCache();
    }

    void OnFishingFinished() 
    {
        Debug.Log($"Caught {fishingProcess.IsWin()} { TranslationHandler.Translate(currentFish.id)}");
        Cleanup();

        if (fishingProcess.IsWin())
        {
            state = State.Celebrate;
            boat.SwitchFishing(false, fishingProcess.IsWin());
            
            OnFishCaught();
            
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fishingSuccess, 1f, 1f, 0.5f, true, false, false, false, FISHING_SOUND_INTERVAL);
        }
        else 
        {
            CancelFishing(); 
        }
    }
    void OnFishCaught() 
    {
        // Start animation of a fish jumping toward a boat
        var flyingFish = IxnenexPoolManager.Create(fishPrefab, fishingSpot.transform.position, Quaternion.identity);
        var fishRenderer = flyingFish.GetComponent<SpriteRenderer>();
        fishRenderer.sprite = currentFish.sprite;

        flyingFish.transform.localScale = new Vector3(1,1,1);
        var jumpTime = 0.8f;

        flyingFish.transform.DOJump(boat.transform.position, 100, 1, jumpTime).OnComplete(() => {
            IxnenexPoolManager.Return(flyingFish);
        });
        var size = fishRenderer.bounds.size;
        var desiredBounds = new Vector2(80, 20);
        // Shrinks the fish to fit an 80x20 box but never enlarges it. Example: bounds 160x10 give
        // min(1, min(0.5, 2)) = 0.5.
        var necessaryScale = Mathf.Min(1, Mathf.Min(desiredBounds.x / size.x, desiredBounds.y / size.y));
        flyingFish.transform.DOScale(new Vector3(necessaryScale, necessaryScale,1), jumpTime).SetEase(Ease.InOutQuad);
        

        var itemId = currentFish;
        var fishItem = itemDB.GetItem(itemId);
        boat.Items.Add(fishItem, 1);
        var session = Profile.GetSession();
        // Read before the history update on the next line, so it reflects whether the item had
        // been collected before this catch.
        bool firstTime = !session.totalItemsCollected.ContainsKey(fishItem.id);
        session.AddItemCollectedHistory(fishItem.id, 1);

        session.fishTutorialState = GameSession.FishInteractionProgress.FishCaught;
        closeOnAnyButton = false;
        Util.RunAfter(this, CLOSE_ON_ANY_DELAY, () => {
            closeOnAnyButton = true;
        });
        endingWaitCoroutine = null;
        // A first catch shows the banner and has no timer, so only a button press after the delay
        // ends it. Repeat catches finish on their own after 1.4 s.
        if (firstTime)
        {
            firstTimeBanner.Show(currentFish, boat.transform.position);
        }
        else
        {
            UIFlyingEffects.instance.ShowItemObtained(boat.transform.position, fishItem, true);
            endingWaitCoroutine = Util.RunAfter(this, 1.4f, () => {
                StopCelebration();
                SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new Event(Event.Type.Finished));
            });
        }
    }

    void StopCelebration()
    {
        firstTimeBanner.Hide();
        boat.StopCelbration();
        touchControls?.SetActive(false);
    }

    /// <summary>
    /// Hides the active UI and stops the reel sound; runs on both win and loss paths.
    /// </summary>
    void Cleanup()
    {
        if (ui)
        {
            ui.gameObject.SetActive(false);
        }

        MusicHandler.currentHandler.StopChannel(soundChannel, FISHING_SOUND_INTERVAL);
        soundChannel = -1;
    }

    void ProcessFishing()
    {
        // Skips everything once the process has stopped. During MovingBoat and Throwing the
        // process is already running after Init, so UpdateFishingUi still runs then.
        if (fishingProcess == null || !fishingProcess.IsRunning() || state == State.Finishing)
        {
            return;
        }

        if (state == State.Fishing) 
        {
            // Throttles the reel sound: every FISHING_SOUND_INTERVAL seconds the channel is
            // stopped, and restarted only while input is above 0.1.
            if (Time.realtimeSinceStartup - lastSoundTime > FISHING_SOUND_INTERVAL)
            {
                MusicHandler.currentHandler.StopChannel(soundChannel, FISHING_SOUND_INTERVAL);
                if (currentCommand > 0.1f)
                {
                    lastSoundTime = Time.realtimeSinceStartup;
                    soundChannel = MusicHolder.instance.PlayReelSound();
                }
            }

            // Step returns false once the process has won or lost.
            if (!fishingProcess.Step(currentCommand, Time.deltaTime))
            {
                OnFishingFinished();
                return;
            }
            boat.SetFishingProgress(fishingProcess.progress);

            if (fishingProcess.mode == FishingProcess.GameMode.Flap)
            {
                currentCommand = 0;
            }
        }

        if (state == State.Catching)
        {
            float delta = Time.time - startingTime;
            // Swings the fish between 0 and 1 while the player waits. Example: catchPhaseFishSpeed
            // 0.5 and 3 s elapsed give PingPong(1.5, 1) = 0.5.
            fishingProcess.fishPosition = Mathf.PingPong(delta * catchPhaseFishSpeed, 1);
            // True when the fish lies within barSize of the bar, which Init set to 0.5 in Flap
            // mode and 0.25 in Simplified mode.
            bool pressed = Mathf.Abs(fishingProcess.fishPosition - fishingProcess.fishingBar) < fishingProcess.rules.barSize;
            // A press inside the range starts Fishing, and a press outside cancels. With no press,
            // the bobber jumps while the fish is in range, and the session cancels after
            // catchTimeout seconds.
            if (currentCommand > 0.1f)
            {
                if (pressed)
                {
                    state = State.Fishing;
                    ui.ShowFishingBar = true;
                    boat.bobberAnimator.SetTrigger("moving");
                }
                else
                {
                    CancelFishing();
                }
            }
            else 
            {
                if (pressed)
                {
                    boat.bobberAnimator.SetTrigger("jump");
                }
                if (delta > catchTimeout)
                {
                    CancelFishing();
                }
            }
        }
        UpdateFishingUi();
    }

    /// <summary>
    /// Copies process values into the UI each frame; does nothing until a UI has been assigned.
    /// </summary>
    void UpdateFishingUi() 
    {
        if (ui == null) 
        {
            return;
        }
        ui.durability = fishingProcess.durability;
        ui.fishPosition = fishingProcess.fishPosition;
        ui.shake = fishingProcess.isEscaping;
        ui.barPosition = fishingProcess.fishingBar;
        ui.progressBar = fishingProcess.getBarProgress();
        ui.isFishing = state == FishingIO.State.Fishing;
        ui.withinCatchRange = Mathf.Abs(fishingProcess.fishPosition - fishingProcess.fishingBar) < fishingProcess.rules.barSize;
    }

    /// <summary>
    /// Picks the UI that matches the simplified-mode setting and applies the bar height to it.
    /// </summary>
    void StartFishingAnimation()
    {
        if (Profile.GetData().settings.ForceSimplifiedFishingMode)
        {
            ui = alternativeUi;
        } else 
        {
            ui = originalUi;
        }
        ui.BarHeight = rules.barSize;

        // Puts the boat FISHING_DISTANCE away on the side it already occupies. Example: spot x 100
        // and boat x 300 give target 180, boat facing left. The UI offset is mirrored only when
        // the boat faces right.
        targetPosition = fishingSpot.transform.position.x;
        var placementOffset = ui.PlacementOffset;
        ui.transform.position = fishingSpot.transform.position;
        if (boat.transform.position.x > targetPosition)
        {
            targetPosition += FISHING_DISTANCE;

            boat.DirectionRight = false;
        }
        else
        {
            targetPosition += -FISHING_DISTANCE;
            boat.DirectionRight = true;
            placementOffset.x = - placementOffset.x;
        }
        ui.transform.position += placementOffset;


        fishingFloat = boat.bobber.gameObject;
        ui.gameObject.SetActive(true);
        ui.Show();

        if (Profile.GetData().settings.ForceMouseOnlyMode)
        {
            touchControls?.SetActive(true);
        }
    }

    /// <summary>
    /// Tries the spot's allowed list first. It falls back to a random fish from the whole DB if
    /// that list is empty or the picked id is unknown, and to a new empty FishDescription if that
    /// pick is null.
    /// </summary>
    public FishDescription ChooseFish(FishingSpot spot)
    {
        if (spot.allowedFish.Length > 0)
        {
            var picked = Util.RandomElement(spot.allowedFish);
            var fish = fishDB.FishById(picked);
            if (fish != null)
            {
                return fish;
            }
        }
        
        var description = Util.RandomElement(fishDB.fishes);
        if (description == null)
        {
            description = new FishDescription();
        }
        return description;
    }
    /// <summary>
    /// Returns false and sends InventoryFullEvent before the process, state or UI are touched when
    /// the boat has no space for the fish. The caller then skips taking input focus.
    /// </summary>
    bool StartFishing(FishingSpot spot)
    {
        fishingSpot = spot;
        boat = GetComponent<SceneControls>().boat;
        currentFish = ChooseFish(fishingSpot);
        
        var fish = itemDB.GetItem(currentFish);
        if (boat.Items.RemainingItemSpace(fish) == 0)
        {
            ObserverEngine.SendEventG<InventoryFullEvent>(boat, null);
            return false;
        }    
        
        // CalculateEffectiveConfig returns a copy, so the debug multiplier does not alter the
        // shared default rules.
        rules = CalcuateEffectiveConfig();
        if (debugFastCatch)
        {
            rules.growthRate *= 20f;
        }

        fishingProcess.rules = rules;

        fishingProcess.mode = gameMode;
        fishingProcess.fishConfig = currentFish.minigameConf; 
        // The simplified-mode setting decides the mode, replacing the gameMode value set just
        // above.
        if (Profile.GetData().settings.ForceSimplifiedFishingMode) {
            fishingProcess.mode = FishingProcess.GameMode.Simplified;
        } else {
            fishingProcess.mode = FishingProcess.GameMode.Flap;
        }

        // Must come after the mode is set, because Init branches on mode.
        fishingProcess.Init();
        currentCommand = 0;
        // Zeroes the boat's velocity before Update starts moving it by transform.
        boat.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        inputHandler = boat.GetComponent<CommonPlayerInput>().inputHandler;

        SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new Event(Event.Type.Started));

        state = State.MovingBoat;
        StartFishingAnimation();
        return true;
    }

    FishingProcess.Rules CalcuateEffectiveConfig()
    {
        return upgrades.CalculateEffectiveConfig(Profile.GetSession().upgrades);
    }
    void OnFishingEvent(object sender, Event ev)
    {
        // Input focus is pushed only when a session actually started; Finished releases it again.
        switch (ev.type)
        {
            case Event.Type.Preparing:
                if (StartFishing(ev.fishingSpot))
                {
                    InputFocusManager.currentManager.Push(this);
                }
                break;
            case Event.Type.Finished:
                InputFocusManager.currentManager.Remove(this);
                break;
        }
    }
    /// <summary>
    /// Fishing or Catching: stops the process, plays the failure sound and sends Finished after 0.8
    /// s. Celebrate: stops any auto-finish timer and sends Finished at once. Other states ignore
    /// the call.
    /// </summary>
    public void CancelFishing() 
    {
        if (state == State.Fishing || state == State.Catching)
        {   
            Cleanup();
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.fishingFailure, 1f, 1f, 0.5f, true, false, false, false, FISHING_SOUND_INTERVAL);
            fishingProcess.Stop();
            Util.RunAfter(this, 0.8f, () => {
                SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new Event(Event.Type.Finished));
            });
            boat.SwitchFishing(false, false);
            state = State.Finishing;
            touchControls?.SetActive(false);
        } else if (state == State.Celebrate)
        {
            if (endingWaitCoroutine != null)
            {
                StopCoroutine(endingWaitCoroutine);
            }
            StopCelebration();
            SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new Event(Event.Type.Finished));
        }
    }

    /// <summary>
    /// Flap mode keeps the strongest command since the last step; Simplified mode uses the latest
    /// value.
    /// </summary>
    public void SetCommand(float cmd)
    {
        if (fishingProcess.mode == FishingProcess.GameMode.Flap)
        {
            currentCommand = Mathf.Max(currentCommand, cmd);
        }
        else
        {
            currentCommand = cmd;
        }
    }

    void HandleInput()
    {
        // Runs only while this object holds input focus.
        if (!readInput || inputHandler == null)
        {
            return;
        }

        float cmd = 0;
        if (inputHandler.GetButton("Interact"))
        {
            cmd = baseFishingStrength;
        }
        SetCommand(cmd);

        if (inputHandler.GetButtonDown("Cancel"))
        {
            CancelFishing();
        } else if (state == State.Celebrate && closeOnAnyButton && inputHandler.GetAnyButton())
        {
            CancelFishing();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read before the process steps, so this frame's press is used in this frame's
        // step.
        HandleInput();
        
        ProcessFishing();

        switch(state)
        {
            case State.MovingBoat:
                // Drives the boat at maxSpeed until it is within 1 unit of the target, then starts
                // the cast.
                if (Mathf.Abs(boat.transform.position.x - targetPosition) > 1) 
                {
                    var pos = boat.transform.position;
                    pos.x = Mathf.MoveTowards(pos.x, targetPosition, boat.maxSpeed * Time.deltaTime);
                    boat.transform.position = pos;
                }
                else 
                {
                    state = State.Throwing;
                    boat.SwitchFishing(true, false);
                    
                }
                break;
            case State.Throwing: 
                // Once the cast animation is idle, the catch phase starts with a fresh timer and
                // no carried-over input.
                if (boat.FishingIdle())
                {
                    state = State.Catching;
                    startingTime = Time.time;
                    currentCommand = 0;
                    boat.SetFishingProgress(fishingProcess.progress);
                }
                break;
        }
    }


    public string GetId()
    {
        return gameObject.name;
    }

    /// <summary>
    /// These toggle readInput, which gates HandleInput.
    /// </summary>
    public void InputEnable(bool firstTime)
    {
        readInput = true;
    }

    public void InputDisable()
    {
        readInput = false;
    }
}
