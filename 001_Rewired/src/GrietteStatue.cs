/*
 * Drives one statue's two animations. Start enables the restored animation when the session has
 * the configured flag. Rebuild enables the restoration animation and stores a callback, and
 * OnBuildingAnimationDone swaps to the restored animation and then calls that callback if one was
 * stored.
 */
using UnityEngine;

public class GrietteStatue : MonoBehaviour
{

    public string RESTORATION_FLAG_CHECK = "";

    public BasicAnimation restoredAnimation;

    public BasicAnimation restorationAnimation;

    private Util.VoidCallback onRebuildDone;

    public void Rebuild(Util.VoidCallback _onRebuildDone)
    {
        restorationAnimation.enabled = true;
        onRebuildDone = _onRebuildDone;
    }

    public void Start()
    {
        if(Profile.getInstance().activeSession.hasFlag(RESTORATION_FLAG_CHECK))
        {
            restoredAnimation.enabled = true;
        }
    }

    void Update()
    {
        
    }

    public void OnBuildingAnimationDone()
    {
        restorationAnimation.enabled = false;
        restoredAnimation.enabled = true;
        if (onRebuildDone != null)
        {
            onRebuildDone();
        }
    }
}
