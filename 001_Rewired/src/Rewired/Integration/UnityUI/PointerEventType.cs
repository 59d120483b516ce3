namespace Rewired.Integration.UnityUI {
    /// <summary>
    /// The type of pointer event.
    /// </summary>
    public enum PointerEventType {
        /// <summary>
        /// A mouse event.
        /// </summary>
        Mouse = 0,
        /// <summary>
        /// A touch event.
        /// </summary>
        Touch = 1,
    }
}
