/*
 * Maps Rewired player 0's horizontal axis and Interact button to GroundPlayer after the base class
 * handles menus. A dead zone of 0.1 chooses between walking and stopping. Pressing Interact starts
 * a long interaction and releasing it ends one.
 */
using Rewired;
using UnityEngine;

public class GroundPlayerInput : CommonPlayerInput {
    GroundPlayer playerOnTheGround;

    protected override void Awake() {
        base.Awake();
        playerOnTheGround = GetComponent<GroundPlayer>();
    }

    protected override void Update()
    {
        base.Update();

        float axis = inputHandler.GetAxis(0);
        // With LimitInteraction set, walking calls stop too, so the character keeps its last
        // velocity.
        if(!LimitInteraction) {
            if(Mathf.Abs(axis) > 0.1f) {
                playerOnTheGround.StartWalking(axis);
            } else {
                playerOnTheGround.StopWalking();
            }

            if(inputHandler.GetButtonDown((int)InputIds.Buttons.Interact)) {
                playerOnTheGround.StartLongInteract();
            }

            if(inputHandler.GetButtonUp((int)InputIds.Buttons.Interact)) {
                playerOnTheGround.StopInteract();
            }
        }
    }
}
