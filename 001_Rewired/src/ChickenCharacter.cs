/*
 * Walks a sprite back and forth around its starting local position while bobbing it on a sine
 * wave. The enabled flags of the BasicAnimation fields act as its state. Awake picks left or right
 * walking at random, and Update moves x at 10 units per second in the enabled direction.
 * doneLeftAnim and doneRightAnim switch to a turn once the sprite is more than 20 units from the
 * start, and doneTurnAnim then enables the opposite walk. idleDone chooses between idle and guzka.
 */
using System;
using UnityEngine;

public class ChickenCharacter : MonoBehaviour {
    public SpriteRenderer sr;
	public Vector2 startingLocalPos;
	public BasicAnimation leftWalk;
	public BasicAnimation turnRight;
	public BasicAnimation rightWalk;
	public BasicAnimation turnLeft;
	public BasicAnimation guzka;
	public BasicAnimation idle;
	public bool canWalk = true;

	private void Awake() {
		if (canWalk) {
			// With int arguments the upper bound is excluded, so this gives 0 or 1: an even chance
			// for each direction.
			if (UnityEngine.Random.Range(0, 2) == 0) {
				this.leftWalk.enabled = true;
			} else {
				this.rightWalk.enabled = true;
			}
		}
	}

    public void Init(SpriteRenderer parent) {
        sr.sortingLayerID = parent.sortingLayerID;
        // One less than the parent's order draws this sprite just behind the parent on the same
        // layer.
        sr.sortingOrder = parent.sortingOrder - 1;
		this.transform.localPosition = this.startingLocalPos;
    }

	private void Update() {
		if (canWalk) {
			// y is rebuilt from startingLocalPos every frame, so it stays within ±1 of the start
			// with a period of π seconds. realtimeSinceStartup ignores the time scale.
			this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.startingLocalPos.y + 1  * Mathf.Sin(Time.realtimeSinceStartup * 2), this.transform.localPosition.z);

			if (this.leftWalk != null && this.leftWalk.enabled) {
				this.transform.localPosition = new Vector3(this.transform.localPosition.x - 10 * Time.deltaTime, this.transform.localPosition.y, this.transform.localPosition.z);
			} else if (this.rightWalk != null && this.rightWalk.enabled) {
				this.transform.localPosition = new Vector3(this.transform.localPosition.x + 10 * Time.deltaTime, this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
	}

	public void doneLeftAnim() {
		// With startingLocalPos.x of 0, the turn starts only once x drops below -20; otherwise
		// walking left is re-enabled.
		if (this.transform.localPosition.x < this.startingLocalPos.x - 20) {
			this.leftWalk.enabled = false;
			this.turnRight.enabled = true;
		} else {
			this.leftWalk.enabled = true;
		}
	}
	public void doneTurnAnim() {
		// turnRight being enabled leads to rightWalk; any other case ends turnLeft and restarts
		// leftWalk.
		if (this.turnRight.enabled) {
			this.turnRight.enabled = false;
			this.rightWalk.enabled = true;
		} else {
			this.turnLeft.enabled = false;
			this.leftWalk.enabled = true;
		}
	}
	public void doneRightAnim() {
		if (this.transform.localPosition.x > this.startingLocalPos.x + 20) {
			this.rightWalk.enabled = false;
			this.turnLeft.enabled = true;
		} else {
			this.rightWalk.enabled = true;
		}
	}

	public void idleDone() {
		// Range(0, 4) yields 0 to 3, so guzka is chosen about one time in four.
		if (UnityEngine.Random.Range(0, 4) == 0) {
			this.idle.enabled = false;
			this.guzka.enabled = true;
		} else {
			this.guzka.enabled = false;
			this.idle.enabled = true;
		}
	}
}
