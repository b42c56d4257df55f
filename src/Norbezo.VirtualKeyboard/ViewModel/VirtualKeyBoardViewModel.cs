/*
 * Turns virtual keyboard presses into edits on an attached text control, and tracks shift and
 * number-mode state for the view. Each incoming event is first re-raised to subscribers. Character
 * keys then insert their value at the cursor, or over the selection. Command keys are mapped by
 * KeyHelper.GetSpecialKey to Enter, Shift, Escape, Numbers, Backspace or arrow handling. A
 * stopwatch kept between calls times successive Shift presses, and when InputTextControl is null
 * only state changes and events happen.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing;
using System.Windows;
using Norbezo.VirtualKeyboard.Event;
using Norbezo.VirtualKeyboard.Model;

namespace Norbezo.VirtualKeyboard.ViewModel
{
    /// <summary>
    /// The MEF Export attribute lets a composition container supply this view model by its own
    /// type.
    /// </summary>
    [Export]
    public class VirtualKeyBoardViewModel : ViewModelBase
    {
        public delegate void EnterPressedHandler();

        public delegate void EscapePressedHandler();

        /// <summary>
        /// Lets listeners see every keyboard event, command or not, before this class acts on it.
        /// </summary>
        public delegate void VirtualKeyboardEventHandler(object sender, IVirtualKeyboardEvent virtualKeyboardEvent);

        private bool _isManupalable;
        private ITextControl _inputTextControl;
        private EShiftState _shiftState;
        /// <summary>
        /// Measures the time from one Shift press to the next, so a quick double press can lock
        /// shift.
        /// </summary>
        private readonly Stopwatch _stopwatch;
        private ENumberState _numberState;
        private bool _isEscapeKeyDisabled;


        /// <summary>
        /// Setters raise PropertyChanged on every assignment, even when the value is unchanged, so
        /// bound views refresh.
        /// </summary>
        public bool IsManupalable
        {
            get { return _isManupalable; }
            set { _isManupalable = value; OnPropertyChanged("IsManupalable"); }
        }

        public ENumberState NumberState
        {
            get { return _numberState; }
            set { _numberState = value; OnPropertyChanged("NumberState"); }
        }

        public EShiftState ShiftState
        {
            get { return _shiftState; }
            set { _shiftState = value; OnPropertyChanged("ShiftState"); }
        }

        public event EnterPressedHandler EnterPressed;
        /// <summary>
        /// The delegate is copied to a local first, so the null check and the call use the same
        /// snapshot of subscribers.
        /// </summary>
        public virtual void OnEnterPressed()
        {
            EnterPressedHandler handler = EnterPressed;
            if (handler != null) handler();
        }

        /// <summary>
        /// Plain auto-property with no change notification, so bindings won't see updates; it is
        /// read only by the guard in OnVirtualKeyBoardEvent.
        /// </summary>
        public bool IsManipulating { get; set; }


        /// <summary>
        /// May be null, and every editing branch checks it; assigning a new control raises no
        /// PropertyChanged.
        /// </summary>
        public ITextControl InputTextControl
        {
            get { return _inputTextControl; }
            set { _inputTextControl = value; }
        }

        public bool IsEscapeKeyDisabled
        {
            get { return _isEscapeKeyDisabled; }
            set { _isEscapeKeyDisabled = value; OnPropertyChanged("IsEscapeKeyDisabled"); }
        }

        public event EscapePressedHandler EscapePressed;
        protected virtual void OnEscapePressed()
        {
            EscapePressedHandler handler = EscapePressed;
            if (handler != null) handler();
        }

        public event VirtualKeyboardEventHandler OnVirtualKeyboardEvent;
        protected virtual void OnOnVirtualKeyboardEvent(IVirtualKeyboardEvent virtualkeyboardevent)
        {
            VirtualKeyboardEventHandler handler = OnVirtualKeyboardEvent;
            if (handler != null) handler(this, virtualkeyboardevent);
        }

        /// <summary>
        /// Starts with shift released, number mode off, Escape enabled and both manipulation flags
        /// false, so no events are suppressed at first.
        /// </summary>
        public VirtualKeyBoardViewModel()
        {
            IsManupalable = true;
            _stopwatch = new Stopwatch();
            ShiftState = EShiftState.UnPressed;
            NumberState = ENumberState.Disabled;
            IsEscapeKeyDisabled = false;
            IsManupalable = false;
            IsManipulating = false;
        }

        /// <summary>
        /// Entry point for key presses. It edits InputTextControl in place through its text,
        /// selection and cursor properties and updates ShiftState and NumberState.
        /// </summary>
        public void OnVirtualKeyBoardEvent(object sender, IVirtualKeyboardEvent virtualkeyboardevent)
        {
            // Presses are dropped entirely, with no re-raised event, only while both flags are
            // true.
            if (IsManipulating && IsManupalable)
            {
                return;
            }

            // Subscribers are notified before any text or state change is made.
            OnOnVirtualKeyboardEvent(virtualkeyboardevent);

            if (!virtualkeyboardevent.IsCommandKey)
            {
                _stopwatch.Stop();
                if (_inputTextControl != null)
                {
                    // Example: text "abcd", cursor 2, key "x": Insert gives "abxcd" and the cursor
                    // becomes 3.
                    var cursorPos = _inputTextControl.CursorPosition;

                    // If the control allows selection, the selected range is removed first. The
                    // new text is then inserted where the selection started.
                    if (_inputTextControl.IsTextSelectable)
                    {
                        cursorPos = _inputTextControl.SelectionStart;
                        _inputTextControl.TextTextControl =
                            _inputTextControl.TextTextControl.Remove(_inputTextControl.SelectionStart,
                                _inputTextControl.SelectionLength);
                        _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPos,
                            virtualkeyboardevent.GetValue());
                    }
                    else
                    {
                        _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPos,
                            virtualkeyboardevent.GetValue());
                    }
                    // The cursor advances by exactly one position, whatever the length of the
                    // inserted value.
                    cursorPos++;
                    _inputTextControl.CursorPosition = cursorPos;
                }
                // A single-press shift applies to one character only; a Locked shift is left as it
                // is.
                if (ShiftState == EShiftState.Pressed)
                {
                    ShiftState = EShiftState.UnPressed;
                }
            }
            else
            {
                // Special keys not matched by a case below fall through with no effect.
                switch (KeyHelper.GetSpecialKey(virtualkeyboardevent))
                {
                    case ESpecialKey.Enter:
                        // The same replace-selection-then-insert steps as for character keys, but
                        // inserting a carriage return, before EnterPressed is raised.
                        if (_inputTextControl != null)
                        {
                            var cursorPos = _inputTextControl.CursorPosition;

                            if (_inputTextControl.IsTextSelectable)
                            {
                                cursorPos = _inputTextControl.SelectionStart;
                                _inputTextControl.TextTextControl =
                                    _inputTextControl.TextTextControl.Remove(_inputTextControl.SelectionStart,
                                        _inputTextControl.SelectionLength);
                                _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPos,
                                    "\r");
                            }
                            else
                            {
                                _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPos,
                                    "\r");
                            }
                            cursorPos++;
                            _inputTextControl.CursorPosition = cursorPos;
                        }
                        OnEnterPressed();
                        break;

                    // Shift cycles UnPressed to Pressed, and Pressed to Locked or UnPressed, while
                    // Locked returns to UnPressed.
                    case ESpecialKey.Shift:
                        if (ShiftState == EShiftState.Locked)
                        {
                            ShiftState = EShiftState.UnPressed;
                            _stopwatch.Stop();
                        }
                        else if (ShiftState == EShiftState.UnPressed)
                        {
                            ShiftState = EShiftState.Pressed;
                            _stopwatch.Restart();
                        }
                        else if (ShiftState == EShiftState.Pressed)
                        {
                            _stopwatch.Stop();
                            // Example: the first press at 0 s restarts the stopwatch; a second
                            // press at 0.4 s gives Locked, at 1.5 s UnPressed.
                            ShiftState = _stopwatch.Elapsed.TotalSeconds < 1
                                ? EShiftState.Locked
                                : EShiftState.UnPressed;
                        }
                        break;

                    case ESpecialKey.Escape:
                        OnEscapePressed();
                        break;
                    // Each press toggles number mode between Disabled and Activated.
                    case ESpecialKey.Numbers:
                        NumberState = NumberState == ENumberState.Disabled
                            ? ENumberState.Activated
                            : ENumberState.Disabled;
                        break;
                    case ESpecialKey.Backspace:
                        if (_inputTextControl != null)
                        {
                            var cursorPos = _inputTextControl.CursorPosition;
                            // Empty text ends Backspace with no change.
                            if (_inputTextControl.TextTextControl.Length > 0)
                            {
                                // Only a non-empty selection is deleted here; with no selection it
                                // falls to deleting one character before the cursor.
                                if (_inputTextControl.IsTextSelectable && (_inputTextControl.SelectionLength > 0))
                                {
                                    cursorPos = _inputTextControl.SelectionStart;
                                    _inputTextControl.TextTextControl =
                                        _inputTextControl.TextTextControl.Remove(
                                            _inputTextControl.SelectionStart,
                                            _inputTextControl.SelectionLength);

                                    // The cursor is set where the selection started.
                                    _inputTextControl.CursorPosition = cursorPos;
                                }
                                else if (cursorPos > 0)
                                {
                                    _inputTextControl.TextTextControl =
                                        _inputTextControl.TextTextControl.Remove(cursorPos - 1, 1);
                                    cursorPos--;
                                    _inputTextControl.CursorPosition = cursorPos;
                                }
                            }
                        }
                        break;
                    case ESpecialKey.Left:
                        // The cursor never moves below 0.
                        if ((_inputTextControl != null) && (_inputTextControl.CursorPosition >= 1))
                        {
                            _inputTextControl.CursorPosition -= 1;
                        }
                        break;
                    case ESpecialKey.Right:
                        // The cursor stops at the text length, the position just after the last
                        // character.
                        if ((_inputTextControl != null) &&
                            (_inputTextControl.CursorPosition < _inputTextControl.TextTextControl.Length))
                        {
                            _inputTextControl.CursorPosition += 1;
                        }
                        break;
                }
            }
        }
    }
}
