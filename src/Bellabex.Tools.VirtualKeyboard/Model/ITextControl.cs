/*
 * A text-control contract with settable text and cursor position, plus read-only selection state.
 */
namespace Bellabex.Tools.VirtualKeyboard.Model
{
    public interface ITextControl
    {
        string TextTextControl { get; set; }

        int CursorPosition { get; set; }

        bool IsTextSelectable { get; }

        int SelectionStart { get; }

        int SelectionLength { get; }
    }
}
