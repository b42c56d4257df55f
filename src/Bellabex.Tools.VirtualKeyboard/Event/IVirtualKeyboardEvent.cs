/*
 * An enum of special keys, plus an event contract that flags command keys and returns each event's
 * value as a string.
 */
namespace Bellabex.Tools.VirtualKeyboard.Event
{
    public enum ESpecialKey
    {
        Enter,
        Shift,
        Escape,
        Numbers,
        Backspace,
        Left,
        Right,
        Clear,
        CommandBar,
        Close,
        Delete
    }

    public interface IVirtualKeyboardEvent
    {
        bool IsCommandKey { get; }

        string GetValue();
    }
}
