/*
 * Drives a Seagull without player input. A timer reapplies the bird's desired state every 15 to 30
 * s by default, and a second timer plays random idles. Viewport checks turn the bird back when it
 * drifts off screen, and fast rigidbodies entering its trigger can scare it off.
 */
using System;
using UnityEngine;
using Rewired;


namespace NorviVan
{
    [RequireComponent(typeof(Seagull))]
    public class SeagullAI : MonoBehaviour
    {
        public RangeFloat stateChangeTimeRange = new RangeFloat(15f, 30f);
        public RangeFloat flyingHight = new RangeFloat(50f, 80f);
        public RangeFloat idleRange = new RangeFloat(0.5f, 5f);
        public RangeFloat flightRange = new RangeFloat(-0.5f, 1.5f);

        public float scareSpeed = 50;
        float stateChangeRemaining;
        float idleTimer;
        Seagull seagull;

        void Awake()
        {
            seagull = GetComponent<Seagull>();
        }
        private void Start()
        {
        }

        void ChooseTargetH()
        {
            seagull.targetH = Util.RandomRange(flyingHight);
        }

        void ChangeState()
        {
            stateChangeRemaining = Util.RandomRange(stateChangeTimeRange);

            // Acts on the desired state read from Seagull rather than switching it: a desired
            // state of landed calls Land, and anything else takes off toward a new height.
            if (seagull.DesiredState == Seagull.STATE_LANDED)
            {
                seagull.Land();
            }
            else
            {
                seagull.TakeOff();
                ChooseTargetH();
            }
        }

        private void Update()
        {
            // Both timers start at 0, so the first Update calls ChangeState and RandomIdle
            // immediately.
            stateChangeRemaining -= Time.deltaTime;
            idleTimer -= Time.deltaTime;

            if (stateChangeRemaining < 0)
            {
                ChangeState();
            }

            {
                if (idleTimer < 0)
                {
                    seagull.RandomIdle();
                    idleTimer = Util.RandomRange(idleRange);
                }
            }

            // Viewport x runs from 0 to 1 across the screen. With the default range of -0.5 to
            // 1.5, the bird turns back once it is half a screen width past either edge.
            Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
            if (pos.x > flightRange.right)
            {
                seagull.directionRight = false;
            }
            else if (pos.x < flightRange.left)
            {
                seagull.directionRight = true;
            }

        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var rb = other.attachedRigidbody;
            if (!rb)
                return;

            var speed = rb.velocity.magnitude;
            // With scareSpeed 50, bodies slower than 0.5 units per second are ignored.
            if (speed < 0.01f * scareSpeed)
                return;

            if (seagull.DesiredState == Seagull.STATE_LANDED)
            {
                // A bird that has already landed is not disturbed; only one that is still landing
                // is sent back up.
                if (seagull.Landing)
                {
                    seagull.StopLanding();
                    ChooseTargetH();
                }
            }
            else
            {
                bool isRight = rb.transform.position.x < transform.position.x;
                // Mathf.Lerp clamps, so any speed at or above scareSpeed gives 0.95. At a speed of
                // 25 out of 50 it gives 0.525, or 0.375 if the bird already faces away from the
                // body.
                float chanceToLeave = Mathf.Lerp(0.1f - ((isRight == seagull.directionRight) ? 0.3f : 0.0f), 0.95f, speed / scareSpeed);
                if (UnityEngine.Random.value < chanceToLeave)
                {
                    seagull.directionRight = isRight;
                    seagull.TakeOff();
                    ChooseTargetH();
                }
            }

        }
    }
}
