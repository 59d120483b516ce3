/*
 * Drives a seagull through Flying, Ground and Water states from a move vector given by SetMove,
 * moving its transform directly each frame. Update pushes animator flags when the state changes,
 * flips facing, checks for touchdown, then steers toward targetH using flap/glide hysteresis.
 * Ground is found by short downward raycasts, and water is a fixed level. TakeOff holds the bird
 * in place until TakeoffDone is called.
 */
using UnityEngine;

namespace NorviVan {
public class Seagull : MonoBehaviour {

	public enum State {
		Flying,
		Ground,
		Water
	}

	// The state the AI compares with: from it the bird lands, from the others it takes off.
	public const State STATE_LANDED = State.Flying;

	public bool directionRight = false;

	public Vector2 maxSpeed = new (70, 60);
	public Vector2 idleClimbSpeed = new (80, 10);
	public float maxHDifference = 15;
	public float fallRate = 2;
	public float fallSpeedup = 2;
	public float waterLevel = -60;

	/// <summary>
	/// Update compares these so animator flags are only set on a change, and any change clears
	/// landing.
	/// </summary>
	State state = State.Ground;
	State lastState = State.Ground;

	bool flapping;
	Vector2 move = new (0, 0);
	bool landing;
	bool takingOff;
	public float targetH;

	public RangeFloat variantRange = new RangeFloat(0.3f, 0.8f);
	float currentVariant;
	float variantTime;

   /// <summary>
   /// Reused for raycasts; at most 16 hits are read.
   /// </summary>
   RaycastHit2D[] hitBuffer = new RaycastHit2D[16];

	Animator animator;

	public State DesiredState => state;
	public bool Landing => landing;

    void OnEnable () {
		animator =  GetComponent<Animator>();
	}

    void Start() {
	}

	/// <summary>
	/// Flying reports one idle, but DoIdle has no Flying case, so nothing plays.
	/// </summary>
	public int IdleCount => state switch {
		State.Flying => 1,
		State.Water => 1,
		State.Ground => 2,
		_ => 0
	};

	public void RandomIdle() {
		int count = IdleCount;
		if (count>0) {
			DoIdle(Random.Range(0,count));
		}
	}

	public void DoIdle(int id) {
		switch (state) {
			case State.Ground: switch (id) {
				case 0: animator.SetTrigger("Headturn"); break;
				case 1: animator.SetTrigger("Peck"); break;
			}
			break;
			case State.Water: animator.SetTrigger("FloatBlink"); break;
		}
	}

	public void SetMove(Vector2 move) {
		this.move = move;
	}

	float CheckGround(Vector2 position, float distance) {
		// move position up a little bit - shouldn't detect what's beneath us as ground

		position += new Vector2(0, 3);
		// The ray starts 3 units up, so the returned distance includes that lift; -1 means no
		// solid collider other than this bird was hit.
		int hits = Physics2D.RaycastNonAlloc(position, Vector2.down, hitBuffer, distance);
		for( int i = 0; i < hits; i++ ) {
			var collider = hitBuffer[i].collider;
			if (collider.gameObject != gameObject && !collider.isTrigger) {
				return hitBuffer[i].distance;
			}
		}
		return -1;
	}

	float GetWaterLevel(float x) {
		return waterLevel;
	}

	public void LandHere() {
		if (state != State.Flying) return;

		float waterLevel = GetWaterLevel(transform.position.x);
		var distanceFromGround = CheckGround(transform.position, 100);
		Vector3 moveTo = transform.position;
		if (distanceFromGround>0) {
			state = State.Ground;
			// Lands exactly on the hit point: at y=10 with ground at 2 the origin is 13, distance
			// 11, and y becomes 10-8=2.
			moveTo.y -= distanceFromGround - 3;
		} else {
			moveTo.y = waterLevel;
			state = State.Water;
		}
		transform.position = moveTo;
	}

	public void Land() {
		landing = true;
		// Aiming below the water keeps the bird descending until CheckForLanded sees ground or
		// water.
		targetH = GetWaterLevel(transform.position.x) - 5;
	}

	bool IsNearGround() {
		float distanceToGround = CheckGround(transform.position, 20);
		// True only when a surface lies between the bird's position and 3 units above it.
		return (distanceToGround > -1 && distanceToGround < 3 );
	}

	void CheckForLanded() {
		if (landing && state==State.Flying) {
			Vector3 pos = transform.position;
			float waterLevel = GetWaterLevel(pos.x);
			if ( pos.y < waterLevel ) {
				state = State.Water;
			} else {
				if ( IsNearGround() ) {
					pos.x = Mathf.Round( pos.x );
					pos.y = Mathf.Round( pos.y );
					transform.position = pos;
					state = State.Ground;
				}
			}
		}
	}

	public void TakeOff() {
		if (state == State.Flying) {
			return;
		} else if (landing) {
			return;
		}
		targetH = 50;
		takingOff = true;
		state = State.Flying;
	}

	public void StopLanding() {
		if (state == State.Flying && landing) {
			landing = false;
			targetH = 50;
		}
	}

	public void TakeoffDone() {
		takingOff = false;
	}

	void OnTriggerExit2D(Collider2D other) {
		if (!other.attachedRigidbody) {
			return;
		}
		// Leaving a rigidbody-backed trigger with nothing solid underfoot launches the bird.
		if (state==State.Ground && !landing && !IsNearGround()) {
			TakeOff();
		}
	}

	void Update() {
		if (state!=lastState) {
			animator.SetBool("Flying", state==State.Flying);
			landing = false;
			animator.SetBool("LandInWater", state==State.Water);
			lastState=state;
		}

		// set which way the seagull is facing for this frame
		transform.localScale = new Vector3( directionRight ? -1 : 1, 1, 1 );
		// unless specified as moving left or right, do not change direction
		if (Mathf.Abs(move.x)>0.5f ) {
			// Facing flips only for a clear horizontal input; the new facing shows next frame.
			if (move.x>0 != directionRight) {
				directionRight = !directionRight;
			}
		}

		Vector3 speed = Vector3.zero;

		CheckForLanded();
		if (state==State.Flying) {
			// Full vertical input moves the target 25 units per second.
			targetH += move.y*Time.deltaTime*25;

			if (Mathf.Abs(move.y)>0.3 && landing) {
				landing = false;
			}

         speed.x = maxSpeed.x;

			// Flapping starts once more than maxHDifference below the target and stops only above
			// it.
			if (transform.position.y<targetH-maxHDifference) {
				flapping = true;
			} else if (transform.position.y > targetH) {
				flapping = false;
			}

			if (!flapping) {
				// With targetH 50, maxHDifference 15 and y 55, speedT is 1, giving full fall speed
				// and fallSpeedup; at or below the target the clamped t gives fallRate.
				float speedT = -3 * ( targetH - transform.position.y ) / maxHDifference;
				speed.y = Mathf.SmoothStep( -fallRate, -maxSpeed.y, speedT );
				speed.x *= Mathf.SmoothStep(1, fallSpeedup, speedT);
			} else {
				// At y 20 (targetH 50) climbT clamps to 1 for full climb; at y 35 it is 0, giving
				// idleClimbSpeed.
				float climbT = 2 * ( targetH - maxHDifference - transform.position.y ) / maxHDifference;
				speed.y = Mathf.SmoothStep( idleClimbSpeed.y, maxSpeed.y, climbT );
				speed.x = Mathf.SmoothStep( idleClimbSpeed.x, speed.x, climbT );
			}
			if (takingOff) {
				speed.Set(0,0,0);  // seagull takes off by flapping hard in place first, before moving off
			}
			animator.SetBool("Glide", !flapping );
			if (!flapping) {
				variantTime -= Time.deltaTime;
				if ( variantTime < 0 ) {
					// Alternates the blend between 0 and 1 at random intervals; the first glide
					// frame toggles at once.
					currentVariant = 1-currentVariant;
					animator.SetFloat("VariantBlend", currentVariant);
					variantTime = Util.RandomRange(variantRange);
				}
			}
		}

		// Speeds are computed positive, so facing sets the sign here.
		speed.x *= directionRight ? 1 : -1;
		if (state==State.Ground || state==State.Water) {
			if ( move.y>0.5 ) {
				TakeOff();
			}
		}

		// On Ground or Water speed stays zero.
		transform.position += speed * Time.deltaTime;
	}
}
}
