/*
 * Feeds player 0's Rewired input to the HelperBoat each frame while the input focus system keeps
 * this component enabled. A 2D axis drives movement, one button triggers Collect and another
 * toggles moveRight.
 */
using NorviVan.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan
{
    [RequireComponent(typeof(HelperBoat))]
    public class HelperBoatPlayerInput : MonoBehaviour, InputFocusManager.IInputConsumer
    {
        private Player inputHandler;

        private HelperBoat helper;
        public string GetId()
        {
            return "Helper control";
        }

        public void InputDisable()
        {
            // Disabling the component stops Update, so no input reaches the helper while another
            // consumer holds focus.
            enabled = false;
        }

        public void InputEnable(bool firstTime)
        {
            enabled = true;
        }

        void OnEnable()
        {
            // Resolved on every enable, since InputEnable and InputDisable toggle the component
            // repeatedly.
            inputHandler = ReInput.players.GetPlayer(0);
            helper = GetComponent<HelperBoat>();
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            Vector2 input = inputHandler.GetAxis2D(0, 6);

            helper.SetMove(input);

            if (inputHandler.GetButtonDown(5))
            {
                helper.Collect();
            }

            if(inputHandler.GetButtonDown(4))
            {
                // Changes which way the boat faces when it is slow or still (see
                // HelperBoat.Update).
                helper.moveRight = !helper.moveRight;
            }
        }
    }
}
