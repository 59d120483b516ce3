/*
 * Switches the giant arms between idle and building animations. Start enables idle only when the
 * session has flag "HR". Rebuild starts the building animation, and OnBuildingAnimationDone turns
 * it off and enables idle.
 */
using UnityEngine;

public class GiantArms : MonoBehaviour {
	public BasicAnimation idleAnimation;
	public BasicAnimation buildingAnimation;

	public void Rebuild() {
		this.buildingAnimation.enabled = true;
	}
    public void Start() {
		if (Profile.getInstance().activeSession.hasFlag("HR")) {
			//idle
			this.idleAnimation.enabled = true;
		}
	}
    private void Update() {
        
    }

	public void OnBuildingAnimationDone() {
		this.buildingAnimation.enabled = false;
		this.idleAnimation.enabled = true;
	}
}
