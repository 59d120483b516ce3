/*
 * Moves a helper boat horizontally and drives its gondolier animation from the speed actually
 * observed each frame. SetMove and Collect are called by HelperBoatPlayerInput, while Update
 * measures displacement since the previous frame, so motion from any source counts. Facing, the
 * gondolier's flipped flag and the animator speeds are all derived from that measured speed.
 * Enabling and disabling send a HelperAddEvent to announce the helper.
 */
using NorviVan.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan
{
    public class HelperBoat : MonoBehaviour
    {
        public float speed = 75.0f;

        public Animator gondolierAnimator;
        public Animator harvesterAnimator;
        public Gondolier gondolier;

        /// <summary>
        /// Set by HelperStop to the stop that spawned this boat.
        /// </summary>
        public GameObject home;

        const float REFERENCE_SPEED = 100.0f;

        public bool singleDirectionMove = true;

        void Start()
        {
            
        }

        private void OnEnable()
        {
            ObserverEngine.SendEventG<HelperAddEvent>(this, new HelperAddEvent { helper = this, removed = false });
        }

        private void OnDisable()
        {
            ObserverEngine.SendEventG<HelperAddEvent>(this, new HelperAddEvent { helper = this, removed = true });
        }

        public void SetMove(Vector2 move)
        {
            Vector3 pos = transform.position;
            // Only x changes and move.y is ignored; at full input the boat moves speed units per
            // second.
            pos.x += speed * move.x * Time.deltaTime;
            transform.position = pos;
        }

        public bool Collect()
        {
            harvesterAnimator.SetTrigger("Gather");
            Interactor interactor = GetComponent<Interactor>();
            // The Gather trigger fires even when no interaction happens; the result is true only
            // if an Interactor exists and its TryInteract succeeds.
            return interactor && interactor.TryInteract();
        }
        private Vector3 position;
        public bool moveRight;
        void Update()
        {
            Vector3 delta = transform.position - position;
            position = transform.position;
            // The 0.001 floor avoids dividing by a zero deltaTime; e.g. 1.5 units moved in 0.02 s
            // gives 75 units per second.
            float speed = delta.x / Mathf.Max(0.001f, Time.deltaTime);
            bool horMovingRight = speed > 0;

            Vector3 scale = transform.localScale;
            // Above 15 units per second with singleDirectionMove, scale.x is 1 when the motion
            // direction matches moveRight and -1 otherwise; without singleDirectionMove the scale
            // is left unchanged.
            if (Mathf.Abs(speed)>15)
            {
                if (singleDirectionMove)
                {
                    scale.x = horMovingRight != moveRight ? -1 : 1;
                }
            }
            else
            {
                // Nearly still: the boat faces right when moveRight is set and left otherwise.
                scale.x = moveRight ? 1 : -1;
            }

            transform.localScale = scale;
            bool isRightDir = transform.localScale.x > 0;
            // True when motion and facing disagree, e.g. moving left while facing right; Gondolier
            // uses it to pick which stroke makes a splash.
            gondolier.oarAnimationFlipped = horMovingRight ^ isRightDir;

            float oarSpeed = gondolier.oarAnimationFlipped ? 1 : -1;
            // Oar playback scales with speed relative to 100 units per second and is negative when
            // not flipped; e.g. 75 units per second unflipped gives -0.75.
            oarSpeed *= Mathf.Abs(speed) / REFERENCE_SPEED;
            
            gondolierAnimator.SetFloat("SpeedMultiplier", oarSpeed);
            gondolierAnimator.SetFloat("Speed", Mathf.Abs(speed));
        }
    }
}
