// Stand-in for UnityEngine.EventSystems' EventSystem and event data (engine not available): selection, no screen ray casts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        GameObject m_Selected;
        bool m_Selecting;

        // The first enabled EventSystem.
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        // Sends OnDeselect to the old selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        // Nothing is drawn, so a ray cast against the screen hits nothing.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }

        protected override void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system leaves current null here even while another EventSystem is
        /// enabled; Unity keeps a list of enabled systems and falls back to the next one.
        /// </summary>
        protected override void OnDisable() { if (current == this) current = null; }
    }

    /// <summary>
    /// Holds only the event system; Unity's BaseEventData also has used, Use(), Reset(),
    /// selectedObject and currentInputModule.
    /// </summary>
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition;
    }

    public abstract class PointerInputModule : UIBehaviour
    {
        public const int kMouseLeftId = -1;
    }
}
