namespace Norbezo.VirtualKeyboard.Model
{
    /// <summary>
    /// State key "Number" of virtual keyboard.
    /// </summary>
    public enum ENumberState
    {
        /// <summary>
        /// Activated is zero, so a default-initialized number state is Activated.
        /// </summary>
        Activated,
        Disabled
    }

    /// <summary>
    /// Status key "SHIFT" of virtual keyboard.
    /// </summary>
    public enum EShiftState
    {
        /// <summary>
        /// UnPressed is zero and is the default shift state; Locked is the third value.
        /// </summary>
        UnPressed,
        Pressed,
        Locked
    }
}
