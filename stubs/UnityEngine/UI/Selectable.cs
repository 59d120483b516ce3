// Stand-in for UnityEngine.UI's Selectable, Button, Toggle and Slider (engine not available): state, values and events, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        bool m_Interactable = true, m_PointerInside, m_PointerDown, m_HasSelection;
        SelectionState m_ShownState;

        public SpriteState spriteState { get; set; }
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        // Turning it off also drops the EventSystem's selection of it.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                Evaluate(false);
            }
        }

        // Off when it or an enclosing enabled CanvasGroup is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Enclosing groups are looked up on every call and none stops the walk, whereas Unity
            // caches the result and stops at a group set to ignore its parents.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (m_PointerDown) return SelectionState.Pressed;
                if (m_HasSelection) return SelectionState.Selected;
                return m_PointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        protected bool IsPressed() { return IsActive() && IsInteractable() && m_PointerDown; }

        // Shows the state (in Unity a colour tint or sprite swap; here the shown state is only kept).
        protected virtual void DoStateTransition(SelectionState state, bool instant) { m_ShownState = state; }
        void Evaluate(bool instant) { if (IsActive()) DoStateTransition(currentSelectionState, instant); }

        protected override void OnEnable()
        {
            EventSystem es = EventSystem.current;
            m_HasSelection = es != null && es.currentSelectedGameObject == gameObject;
            Evaluate(true);
        }
        /// <summary>
        /// Only the flags are cleared and the shown state stays as it was; Unity also resets the
        /// target graphic's look at once.
        /// </summary>
        protected override void OnDisable() { m_PointerInside = m_PointerDown = m_HasSelection = false; }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            m_PointerDown = true;
            Evaluate(false);
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
            Evaluate(false);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_PointerInside = true; Evaluate(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_PointerInside = false; Evaluate(false); }
        public virtual void OnSelect(BaseEventData eventData) { m_HasSelection = true; Evaluate(false); }
        public virtual void OnDeselect(BaseEventData eventData) { m_HasSelection = false; Evaluate(false); }

        // Automatic navigation. Nothing is laid out here, so the entries stand in their parent's order, as a layout group
        // places them: down or right selects the next active, interactable selectable sibling, up or left the one before.
        public virtual void OnMove(AxisEventData eventData)
        {
            int step = Math.Sign(eventData.moveVector.x - eventData.moveVector.y);
            List<Transform> siblings = transform.m_Parent != null ? transform.m_Parent.m_Children : null;
            if (step == 0 || siblings == null || EventSystem.current == null) return;
            for (int i = siblings.IndexOf(transform) + step; i >= 0 && i < siblings.Count; i += step)
            {
                Selectable next = siblings[i].GetComponent<Selectable>();
                if (next != null && next.IsActive() && next.IsInteractable()) { EventSystem.current.SetSelectedGameObject(next.gameObject, eventData); return; }
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        /// <summary>
        /// Only fires onClick; Unity's button also shows the pressed state and fades back
        /// afterwards.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        // Setting a new value fires onValueChanged.
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        void Flip() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Flip(); }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_MaxValue = 1f, m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        // Kept between the slider's bounds; a change fires onValueChanged.
        public float value { get { return m_Value; } set { Set(value); } }

        // A horizontal slider: left and right move it by a tenth of its range, up and down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            // Sideways input always changes the value here, whereas Unity navigates instead when
            // another selectable lies in that direction.
            if (eventData.moveVector.x == 0) base.OnMove(eventData);
            else if (IsActive() && IsInteractable()) Set(m_Value + Math.Sign(eventData.moveVector.x) * 0.1f * m_MaxValue);
        }

        void Set(float input)
        {
            // The lower bound is fixed at 0; Unity clamps to minValue and rounds when wholeNumbers
            // is set.
            float v = Mathf.Clamp(input, 0f, m_MaxValue);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }
}
