namespace Bellabex.Tools.VirtualKeyboard.Model
{
    /// <summary>
    /// Activated is 0, so an unassigned ENumberState defaults to Activated.
    /// </summary>
    public enum ENumberState
    {
        Activated,
        Disabled,
    }

    /// <summary>
    /// UnPressed is 0 and is the default.
    /// </summary>
    public enum EShiftState
    {
        /// <summary>
        /// No shift pressed, lower case
        /// </summary>
        UnPressed,
        /// <summary>
        /// Shift pressed once, upper case for next chars
        /// </summary>
        Pressed,
        /// <summary>
        /// Shift pressed twice, upper case for all
        /// </summary>
        Locked
    }
}
