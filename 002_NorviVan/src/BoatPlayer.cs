/*
 * Drives the player's boat. Move stores a horizontal command, and FixedUpdate turns it into force
 * on the Rigidbody2D, with a speed cap and braking when there is no input. Update flips the object
 * toward the direction of travel and feeds weight and speed to the floating component and the
 * animator. Weight combines a base, a passenger term and the cargo weight, and is recomputed when
 * the container changes. Fishing and interaction calls go to the Animator and Interactor, and
 * position and items round-trip through a GameSession.
 */
using UnityEngine;
using UnityEngine.Events;
using NorviVan;

public class BoatPlayer : MonoBehaviour
{
    /// <summary>
    /// Facing only updates above this horizontal speed, so slow drift keeps the last direction.
    /// </summary>
    const float MIN_FLIP_SPEED = 30f;

    // Character config
    public float maxSpeed = 100;
    /// <summary>
    /// Braking force applies without input only while horizontal speed is above this.
    /// </summary>
    float minSpeed = 10;
    public float acceleration = 200;
    public float stopDrag = 0.9995f;

    // Item config
    private float weight = 0.5f;
    public ItemDB itemDb;

    // Components
    public GameObject boatSprite;
    public SpriteRenderer bobber;
    public GameObject cassie;
    Interactor interactor;
    SpriteRenderer spriteRenderer;
    new Rigidbody2D rigidbody;
    Animator animator;
    [HideInInspector]
    public Animator bobberAnimator;

    public BigFloatingObject floatingComponent;

    // Private
    Vector2 movementCommand = new Vector2(0, 0);
    bool boatIsEmpty = true;

    NorviVan.Inventory inventory;
    // Properties
    public ItemContainer Items {
        get {
            if(inventory == null) {
                inventory = GetComponent<NorviVan.Inventory>();
            }
            return inventory.items;
        }
    }
    
    void Start()
    {
        // Relies on Awake having already set inventory.
        inventory.items.onContainerChanged.AddListener(RefreshWeight);
    }

    void RefreshWeight()
    {
        // With a passenger and cargo weight 2.0 this gives 1 + 0.5 + 2 = 3.5. An empty boat with
        // no cargo gives 1.
        weight = 1f + (Empty ? 0f : 0.5f) + inventory.items.CurrentWeight;
    }

    void Awake()
    {
        this.interactor = GetComponent<Interactor>();
        this.rigidbody = GetComponent<Rigidbody2D>();
        this.inventory = GetComponent<NorviVan.Inventory>();
        
        // Plays the enter or exit sound on every boat switch event, whichever direction the event
        // reports.
        ObserverEngine.instance.AddListener<BoatSwitcher.BoatSwitchEvent>((o, e) => {
            if(e.boardingBoat) {
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.boatEnter, 1, 1f, 0.5f);
            } else {
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.boatExit, 1, 1f, 0.5f);
            }
        });
        this.animator = GetComponent<Animator>();
        bobberAnimator = (bobber.GetComponent<Animator>());
    }

    bool directionRight;
    public bool DirectionRight {
        get {
            return directionRight;
        }
        set {
            // The object is mirrored by x scale, children included: -1 faces right and 1 faces
            // left.
            this.transform.localScale = new Vector3(value ? -1 : 1, 1, 1);
            directionRight = value;
        }
    }

    void FixedUpdate() {
        Vector2 speed = this.movementCommand;
        // Thrust along the direction of travel is dropped once |vx| passes maxSpeed. Opposing
        // thrust still applies, so the boat can always brake or turn.
        if (
            Mathf.Sign(speed.x) == Mathf.Sign(this.rigidbody.velocity.x) && 
            Mathf.Abs(this.rigidbody.velocity.x) > this.maxSpeed) {
            speed.x = 0;
        }

        this.rigidbody.AddForce(speed * this.acceleration);
        // With input, drag is 0 and only the force acts. Without input, high drag plus a
        // counter-force of half the acceleration slows the boat while |vx| is above minSpeed; with
        // acceleration 200 that force is 100.
        if(Mathf.Abs(this.movementCommand.x) > 0.1) {
            this.rigidbody.drag = 0;
        } else {
            this.rigidbody.drag = 0.999f;
            if(Mathf.Abs(this.rigidbody.velocity.x) > minSpeed) {
                this.rigidbody.AddForce(new Vector2(
                    -Mathf.Sign(this.rigidbody.velocity.x) * acceleration * 0.5f, 0
                ));
            }
        }

    }

    void Update()
    {
        if(Mathf.Abs(this.rigidbody.velocity.x) > MIN_FLIP_SPEED)
            DirectionRight = this.rigidbody.velocity.x > 0;

        // Weight is pushed to the floating component every frame, so changes show up without an
        // event.
        this.floatingComponent.weight = weight;
        this.animator.SetFloat("BoatSpeed", Mathf.Abs(this.rigidbody.velocity.x));
    }

    public void Move(Vector2 move) {
        // While interact is held, movement is replaced with zero so the boat stays put.
        if(this.interactor && this.interactor.holdingInteract) {
            this.movementCommand = Vector2.zero;
            return;
        }
        this.movementCommand = move;
    }
    
    public bool Interact() {
        if(!this.interactor) {
            return false;
        }
        return this.interactor.TryInteract();        
    }

    public bool StartLongInteract() {
        // A long interaction that starts zeroes the boat's velocity.
        var result = this.interactor ? this.interactor.StartLongInteract() : false;
        if(result) {
            this.rigidbody.velocity = Vector2.zero;
        }
        return result;
    }

    public void StopInteract() {
        this.interactor?.TryStopInteract();
    }

    public bool Empty {
        get {
            return boatIsEmpty;
        }
        set {
            // Only a real change moves weight: boarding adds 0.5 and leaving subtracts 0.5. Every
            // set, even to the same value, zeroes velocity and updates InBoat.
            if(this.boatIsEmpty != value) {
                this.weight += 0.5f * (value ? -1 : 1);
            }
            this.boatIsEmpty = value;
            this.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            this.animator.SetBool("InBoat", !this.boatIsEmpty);
        }
    }

    public void SwitchFishing(bool start, bool fish = false) {
        if(start) {
            this.animator.SetTrigger("StartFishing");
            bobberAnimator.SetTrigger("throw");
        }else{
            // When fishing stops, fish picks the caught animation with a splash; otherwise the
            // boat returns to Idle.
            if(fish) {
                this.animator.SetTrigger("FishCaught");
                MusicHolder.instance.PlaySplashSound();
            } else {
                this.animator.SetTrigger("Idle");
            }
        }
    }

    public void StopCelbration() {
        this.animator.SetTrigger("Idle");
    }

    void OnBobberHitWater() {
        MusicHolder.instance.PlaySplashSound();
    }

    void OarSplash() {
        MusicHolder.instance.PlayOarSound();
    }

    public void SetFishingProgress(float progress) {
         this.animator.SetFloat("FishingProgress", progress);
    }

    public bool FishingIdle() {
        // Checks only animator layer 0.
        return this.animator.GetCurrentAnimatorStateInfo(0).IsName("FishingIdle");
    }

    public void LoadGameSession(GameSession session) {
        this.transform.position = session.boatPos;
        // Position is applied before items, using the Items getter so the lazy lookup covers calls
        // made before Awake.
        Items.CopyFrom(session.boatItems);
    }

    public void SaveToSession(GameSession session) {
        session.boatPos = this.transform.position;
        session.boatItems = Items.Copy();
    }
}
