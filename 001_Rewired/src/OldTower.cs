/*
 * Shows the lighthouse building at its current goal progress, setting the sprite on load and
 * playing upgrade animations as progress messages arrive from the observer engine.
 */
using UnityEngine;

public class OldTower : MonoBehaviour, ObserverEngine.ObserverListener
{
    public Sprite[] upgradeLevels;
    private SpriteRenderer sr;
    public BasicAnimation[] upgradeAnimations;

    /// <summary>
    /// Only "buildprogress" messages act, and their first data item is the new level.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
	{
		if (message.key == "buildprogress")
        {
            Refresh((int)message.data[0], true);
        }
	}

    // Use this for initialization
    void Awake () {
		sr = GetComponent<SpriteRenderer>();
        BuildLighthouseWincondition wincond = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;
        if (wincond != null)
        {
            Refresh(wincond.progress, false);
        }
        SingletonTemplate<ObserverEngine>.instance.AddListener("lighthouse", this);
	}

    private void Refresh(int lvl, bool playAnimation)
    {
        // When animating and an animation exists for the level, that animation runs instead of a
        // sprite swap; for example, level 2 enables upgradeAnimations[1], otherwise
        // upgradeLevels[2] is shown.
        if (playAnimation && upgradeAnimations.Length > lvl - 1 && upgradeAnimations[lvl - 1] != null)
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingDoneBuilt);
            upgradeAnimations[lvl - 1].enabled = true;
        }
        else
        {
            sr.sprite = upgradeLevels[lvl];
        }

    }
}
