namespace Norbezo.VirtualKeyboard.Model
{
    /// <summary>
    /// Interface for controls and actions for working with the target of a virtual keyboard.
    /// </summary>
    public interface ITextControl
	{
	    /// <summary>
	    /// Content textbox.
	    /// </summary>
	    string TextTextControl { get; set; }

        /// <summary>
        /// Position or insertion caret in the target.
        /// </summary>
	    int CursorPosition { get; set; }

        /// <summary>
        /// Determines whether the target in the text selection.
        /// </summary>
	    bool IsTextSelectable { get; }

        /// <summary>
        /// Start the text selection in the target.
        /// </summary>
	    int SelectionStart { get; }

        /// <summary>
        /// Length text selection in the target.
        /// </summary>
	    int SelectionLength { get; }
	}
}
