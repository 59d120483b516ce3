/*
 * Plays a cursor's idle and confirm animations. ConfirmAnimation hides the idle object and
 * restarts the confirm animation, whose length GetConfirmDelay returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan.UI
{
    public class FishCursor : MonoBehaviour
    {
        public BasicAnimation idleAnimation;
        public BasicAnimation confirmAnimation;

        public float GetConfirmDelay()
        {
            return confirmAnimation.GetLength();
        }
        
        public void Idle()
        {
            idleAnimation.Restart();
        }

        public void ConfirmAnimation()
        {
            idleAnimation.gameObject.SetActive(false);
            confirmAnimation.Restart();
        }

        public void OnConfirmAnimationDone()
        {
            Idle();
        }
    }
}
