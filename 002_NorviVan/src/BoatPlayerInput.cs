/*
 * Sends Rewired player 0's horizontal axis and button 5 to BoatPlayer, on top of the base class's
 * menu shortcuts. Pressing button 5 starts a long interaction and releasing it stops one.
 */
using UnityEngine;
using Rewired;

public class BoatPlayerInput : CommonPlayerInput {
    BoatPlayer boat;

    protected override void Awake() {
        base.Awake();
        boat = GetComponent<BoatPlayer>();
    }

    protected override void Update() {
        base.Update();

        // Skips boat control once the component has been disabled, which InputDisable does.
        if(!this.enabled) return;
        if(!LimitInteraction) {
            float axis = inputHandler.GetAxis(0);
            boat.Move(new Vector2(axis, 0));
            if(inputHandler.GetButtonDown(5)) {
                boat.StartLongInteract();
            }
            if(inputHandler.GetButtonUp(5)) {
                boat.StopInteract();
            }
        }
    }

    public override void InputDisable() {
        base.InputDisable();
        // BoatPlayer keeps its last command, so it is cleared here to stop thrust while input is
        // off.
        boat.Move(new Vector2(0, 0));
    }
}
