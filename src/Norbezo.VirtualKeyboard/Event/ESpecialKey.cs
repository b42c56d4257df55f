namespace Norbezo.VirtualKeyboard.Event
{
    /// <summary>
    /// Enumeration for virtual keyboard keys.
    /// </summary>
    public enum ESpecialKey
    {
        /// <summary>
        /// Declaration order fixes the underlying integer values, so inserting a key shifts every
        /// later value.
        /// </summary>
        Enter,
        Shift,
        Escape,
        Numbers,
        Backspace,
        Left,
        Right,
        Space,
        CapsLock
    }
}
