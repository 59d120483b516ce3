/*
 * Lets Rewired player 0 steer a Seagull, trigger random idles and land it. As an IInputConsumer,
 * InputFocusManager switches it on and off by toggling enabled, which stops or resumes Update.
 */
using UnityEngine;
using UnityEngine.Events;
using Rewired;


namespace NorviVan
{
    [RequireComponent(typeof(Seagull))]
    public class SeagullPlayerInput : MonoBehaviour, InputFocusManager.IInputConsumer
    {
        Player inputHandler;
        Seagull seagull;

        public string GetId() { return "Seagull control"; }
        public void InputDisable() { enabled = false; }
        public void InputEnable(bool firstTime) { enabled = true; }

        void OnEnable()
        {
            inputHandler = ReInput.players.GetPlayer(0);
            seagull = GetComponent<Seagull>();
        }
        void Start()
        {
        }
        void Update()
        {
            // Movement and MovementY are read together as one 2D vector and passed straight to
            // SetMove every frame.
            Vector2 v = inputHandler.GetAxis2D((int)SamAction.Movement, (int)SamAction.MovementY);
            seagull.SetMove(v);

            if(inputHandler.GetButtonDown((int)SamAction.Star))
            {
                seagull.RandomIdle();
            }

            if(inputHandler.GetButtonDown((int)SamAction.UionJump))
            {
                seagull.Land();
            }

        }

    }
}
