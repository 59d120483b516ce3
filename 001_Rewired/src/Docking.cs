/*
 * Docks a ship sprite by tweening it and the main camera sideways to the dock, while winding down
 * particle emission and the fan animation. It then pans the camera to a given x, enables the extra
 * docking animation and runs the caller's callback. Init computes the dock position and chooses
 * between this flight and instant placement. Start builds the tween only if Init has already set
 * inflight, so Init must run before the object's first frame. Update drives the particle and fan
 * falloff during the flight.
 */
using DG.Tweening;
using UnityEngine;

public class DockedShip : MonoBehaviour {
	public WaypointPathHolder exitPath;
}

public class Docking : MonoBehaviour {
	public GameObject targetDockObject;
	public Animator fanAnimator;
	public ParticleSystem ps;
	public float extraAdjustment = 0f;
	public ExtraDockingAnim extraDockingAnimation;
	public GameObject trap;
	public float flightTime;
	private float lifeTime = 0f;
	private float cameraPosOnDockX;

	private float dockingPositionX;
	private bool inflight = false;

	public delegate void DockingCallback();
	private DockingCallback callOnDock;
	public bool detachTrap = false;

	public Sequence dockingSequence;

	void Start() {
		if (inflight) {
			dockingSequence = DOTween.Sequence()
				.Append(transform.DOMove(new Vector3(dockingPositionX, transform.position.y), flightTime).SetEase(Ease.OutSine))
				.Join(Camera.main.transform.DOMoveX(dockingPositionX, flightTime))
				.AppendCallback(() => {
					inflight = false;
					ps.emissionRate = 0;
					if (detachTrap) {
						trap.gameObject.SetActive(true);
					}
					if (fanAnimator != null) {
						fanAnimator.speed = 0f;
					}
				}).AppendInterval(0.5f)
				.Append(Camera.main.transform.DOMove(new Vector3(cameraPosOnDockX, Camera.main.transform.position.y, Camera.main.transform.position.z), 1f))
				.OnComplete(() => {
					if (extraDockingAnimation != null) {
						BasicAnimation basicAnim = GetComponent<BasicAnimation>();
						if (basicAnim != null)
							basicAnim.enabled = false;

						extraDockingAnimation.enabled = true;
					}
					if (callOnDock != null) {
						callOnDock();
					}
				});
		}
	}

	void Update() {
		if (inflight) {
			lifeTime += Time.deltaTime;
			if (fanAnimator != null) {
				// Fan speed falls linearly from 1 at launch toward 0 at arrival.
				fanAnimator.speed = 1f - lifeTime / flightTime;
			}
			ps.emissionRate = (1f - lifeTime / flightTime) * 18f;

			// Emission stops during the last second of flight. With flightTime 4, the rate is 9 at
			// lifeTime 2 and 0 once lifeTime passes 3.
			if (lifeTime - flightTime > -1f) {
				ps.emissionRate = 0;
			}
		}
	}

	public void Init(ShipData dockedShipData, GameObject dockableObject, float cameraPosOnDock, DockingCallback _callOnDock, bool _detachTrap) {
		targetDockObject = dockableObject;
		dockingPositionX = dockableObject.transform.position.x;
		detachTrap = _detachTrap;

		SpriteRenderer dockedSpriteRenderer = GetComponent<SpriteRenderer>();
		SpriteRenderer targetSpriteRenderer = dockableObject.GetComponent<SpriteRenderer>();

		if (targetSpriteRenderer != null && targetSpriteRenderer.sprite != null) {
			dockingPositionX -= targetSpriteRenderer.sprite.rect.width / 2f;  // half of target width
		}
		// The ship stops 3/8 of its own sprite width short of the target's left edge. For example,
		// a target at x 1000 with a 200-wide sprite and a 160-wide ship gives 1000 - 100 - 60 =
		// 840, before the extra adjustments.
		dockingPositionX -= dockedSpriteRenderer.sprite.rect.width / 2f * 3f / 4f;

		if (detachTrap)
			dockingPositionX += extraAdjustment;

		BuildingCoordinateAdjuster dockableAdjuster = dockableObject.GetComponent<BuildingCoordinateAdjuster>();

		if (dockableAdjuster != null) {
			dockingPositionX += dockableAdjuster.adjustedDrawCoordinates.x;
			transform.position = transform.position + new Vector3(0f, dockableAdjuster.dockingYAdjuster);
		}
		cameraPosOnDockX = cameraPosOnDock;
		callOnDock = _callOnDock;

		// An already docked ship, or disabled docking animations, skip the flight and apply at
		// once the same end state the tween's callbacks would set.
		if (dockedShipData.docked || !Profile.getInstance().settings.dockingAnimations) {
			inflight = false;
			ps.emissionRate = 0;
			if (fanAnimator != null) {
				fanAnimator.speed = 0f;
			}
			if (detachTrap) {
				trap.gameObject.SetActive(true);
			}
			transform.position = new Vector3(dockingPositionX, transform.position.y);
			Camera.main.transform.position = new Vector3(cameraPosOnDockX, Camera.main.transform.position.y + 40f, Camera.main.transform.position.z);
			if (extraDockingAnimation != null) {
				BasicAnimation basicAnim = GetComponent<BasicAnimation>();
				if (basicAnim != null)
					basicAnim.enabled = false;

				extraDockingAnimation.enabled = true;
			}
			if (callOnDock != null) {
				callOnDock();
			}
		} else {
			inflight = true;
			// The camera starts over the ship, 40 units higher, and follows it to the dock; the
			// instant branch applies the same 40-unit lift.
			Camera.main.transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + 40f, Camera.main.transform.position.z);
		}
	}
}
