namespace Rewired {
    using UInput = UnityEngine.Input;

    /// <summary>
    /// An interface for controller templates that are flight controls. Use either the generic interface or one of the type-specific interfaces for the device type.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {

        /// <summary>
        /// Gets the left pedal axis.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }
        /// <summary>
        /// Gets the right pedal axis.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }
        /// <summary>
        /// Gets the slide axis.
        /// </summary>
        IControllerTemplateAxis slide { get; }
    }
}
