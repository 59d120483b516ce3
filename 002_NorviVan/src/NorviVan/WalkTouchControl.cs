/*
 * Splits the screen into left and right touch buttons at the controlled character's screen x, with
 * a dead zone gap between them sized for walking or boating. Update moves the split every frame;
 * boat switch events pick the gap width and pause/resume events re-read the settings that show or
 * hide the control.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using TMPro;
using DG.Tweening;
using UnityEngine.Events;

namespace NorviVan
{
    public class WalkTouchControl : MonoBehaviour
    {
        public RectTransform leftButton;
        public RectTransform rightButton;
        public float GroundDeadzone = 20;
        public float BoatDeadzone = 60;

        void SetSplit(float split)
        {
            // Anchors are fractions of the parent rect, so split 0.3 puts the boundary 30% from
            // the left.
            leftButton.anchorMax = new Vector2(split, 1);
            rightButton.anchorMin = new Vector2(split, 0);
        }

        void SetDeadZone(float width)
        {
            // Width 60 moves the left button's right edge 30 left of the split and the right
            // button's left edge 30 right of it.
            leftButton.offsetMax = leftButton.offsetMax.ChangeX(-width / 2);
            rightButton.offsetMin = rightButton.offsetMin.ChangeX(width / 2);
        }

        void Update()
        {
            var controlled = SceneControls.current.CurrentCharacter;
            if (controlled != null)
            {
                var controlledPosition = controlled.transform.position;

                // Canvas is in screen space, need to move canvas split to the
                // character
                var screenControlledPosition = Camera.main.WorldToViewportPoint(controlledPosition);

                // Viewport x is 0 at the screen's left and 1 at its right, matching anchor space.
                SetSplit(screenControlledPosition.x);
            }
            else
                SetSplit(0.5f);
        }

        void EnableBasedOnSettings()
        {
            // The control is active exactly when ForceMouseOnlyMode is set.
            gameObject.SetActive(Profile.GetData().settings.ForceMouseOnlyMode);
        }

        void OnPauseResome(System.Object o, PauseMenu.PauseResumeEvent pauseResumeEvent)
        {
            EnableBasedOnSettings();
        }

        void Awake()
        {
            ObserverEngine.instance.AddListener<PauseMenu.PauseResumeEvent>(OnPauseResome);
            ObserverEngine.instance.AddListener<BoatSwitcher.BoatSwitchEvent>(OnBoatSwitch);
        }

        void Start()
        {
            EnableBasedOnSettings();
        }

        void OnBoatSwitch(System.Object o, BoatSwitcher.BoatSwitchEvent boatSwitchEvent)
        {
            if (boatSwitchEvent.boardingBoat)
                SetDeadZone(BoatDeadzone);
            else
                SetDeadZone(GroundDeadzone);
        }
    }
}
