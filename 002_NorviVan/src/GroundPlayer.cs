/*
 * Moves the on-foot character. StartWalking sets horizontal velocity, swaps idle for walk
 * animation and plays throttled footsteps. Update stops the walk animation once walk calls stop
 * arriving. Update also raycasts down at both sides of the box collider to record the last
 * grounded position, and returns the character there after a fall below waterLevel. Interaction
 * calls go to the Interactor.
 */
using UnityEngine;

public class GroundPlayer : MonoBehaviour
{
    public float speed = 40;

    /// <summary>
    /// Any y below this counts as having fallen in the water.
    /// </summary>
    float waterLevel = -75f;

    public BasicAnimation idleAnim, walkAnim;
    
    public Rigidbody2D rigidbody;
    public SpriteRenderer spriteRenderer;

    Interactor interactor;
    float lastWalk;
    float lastFootstepSound = 0;
    public float footstepSoundInterval = 0.5f;

    RaycastHit2D[] hitBuffer = new RaycastHit2D[16];

    int lastSoundChannel = -1;

    void Awake() {
        interactor = GetComponent<Interactor>();
    }

    void Start()
    {
        // The starting position is the respawn point until ground is found.
        spawnPoint = transform.position;
    }

    public void StartWalking(float h) {
        // Update treats a gap of more than 0.05 real seconds since this stamp as the walk having
        // ended.
        this.lastWalk = Time.realtimeSinceStartup;
        if(!walkAnim.enabled) {
            this.idleAnim.enabled = false;
            this.walkAnim.enabled = true;
            this.walkAnim.loop = true;
        }

        // Steps sound at most once per footstepSoundInterval seconds of game time; at 0.5 that is
        // about two per second.
        if(lastFootstepSound > footstepSoundInterval) {
            lastSoundChannel = MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.walkSound, 1, 1f, 0.25f);
            lastFootstepSound = 0;
        }

        // Input left keeps the sprite unflipped; right, or input near zero, flips it.
        if(h < -0.1f) {
            this.spriteRenderer.flipX = false;
        } else {
            this.spriteRenderer.flipX = true;
        }
        this.rigidbody.velocity = new Vector2(speed * h, this.rigidbody.velocity.y);
        
    }

    public void StopWalking() {
        this.rigidbody.velocity = new Vector2(0, this.rigidbody.velocity.y);
    }
    
    public bool Interact() {
        if(!this.interactor) {
            return false;
        }
        return this.interactor.TryInteract();        
    }

    public bool StartLongInteract() {
        if(!this.interactor) {
            return false;
        }
        return this.interactor.StartLongInteract();
    }

    public void StopInteract() {
        this.interactor?.TryStopInteract();
    }

    bool CheckGround(Vector2 position, float distance) {
        // Only the first 16 hits are examined. The character's own collider and triggers are
        // skipped, so only solid ground counts.
        int castedHits = Physics2D.RaycastNonAlloc(position, Vector2.down, hitBuffer, distance);
        for(int i = 0; i < castedHits; ++i) {
            var coll = hitBuffer[i].collider;
            if(coll.gameObject != this.gameObject && !coll.isTrigger) {
                return true;
            }
        }

        return false;
    }

    Vector2 spawnPoint;

    void Update()
    {
        lastFootstepSound += Time.deltaTime;
        // Stop(true) runs the walk animation's finalize options. The idle animation is only turned
        // back on by SwitchToIdle.
        if(this.walkAnim.enabled && Time.realtimeSinceStartup - this.lastWalk > 0.05f) {
            this.walkAnim.Stop(true);
            if(lastSoundChannel != -1) {
                MusicHandler.currentHandler.StopChannel(lastSoundChannel, 0f);
            }
        }

        bool onGround = false;

        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        // Half extents grown by edgeRadius. With a collider 8 wide and no radius, the rays start
        // at x ±16 and reach 2 past the half-height; both must hit.
        var collSize = collider.size * 0.5f;
        collSize += new Vector2(collider.edgeRadius, collider.edgeRadius);
        if(
            CheckGround(transform.position + new Vector3(4 * collSize.x, 0, 0), 2 + collSize.y)
            && CheckGround(transform.position + new Vector3(-4* collSize.x, 0, 0), 2 + collSize.y)
        ) {
            onGround = true;
        }

        // Requiring near-zero vertical speed keeps mid-jump positions from becoming the respawn
        // point.
        if(onGround && Mathf.Abs(this.rigidbody.velocity.y) < 5) {
            spawnPoint = transform.position;
        }

        if(transform.position.y < waterLevel) {
            // Respawns 5 units above the last grounded spot, with velocity cleared so the fall
            // speed does not carry over.
            transform.position = spawnPoint;
            transform.position += new Vector3(0, 5, 0);
            this.rigidbody.velocity = new Vector2(0, 0);
        }
    }

    public void SwitchToIdle() {
        this.walkAnim.enabled = false;
        this.idleAnim.enabled = true;
    }
}
