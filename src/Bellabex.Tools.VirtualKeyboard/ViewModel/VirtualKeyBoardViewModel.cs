/*
 * Turns virtual keyboard key events into edits on an attached text control and into keyboard state
 * changes. OnVirtualKeyBoardEvent first re-raises each accepted event to its own subscribers. It
 * then either inserts a character key's value at the cursor, or routes a command key through
 * KeyHelper.GetSpecialKey to backspace, enter, cursor movement, number toggle, shift or escape
 * handling. Shift, number and escape-disabled states notify through OnPropertyChanged, while
 * InputTextControl is set without notification. One stopwatch, shared by character and shift
 * handling, times consecutive shift presses to decide whether shift locks.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Bellabex.Tools.VirtualKeyboard.Event;
using Bellabex.Tools.VirtualKeyboard.Model;

namespace Bellabex.Tools.VirtualKeyboard.ViewModel
{
    /// <summary>
    /// Marks the class as a MEF export so a composition container can supply it.
    /// </summary>
    [Export]
    public class VirtualKeyBoardViewModel : ViewModelBase
    {
        public delegate void EnterPressedHandler();
        public delegate void EscapePressedHandler();
        /// <summary>
        /// Subscribers of OnVirtualKeyboardEvent receive this view model as the sender along with
        /// the raw key event.
        /// </summary>
        public delegate void VirtualKeyboardEventHandler(object sender, IVirtualKeyboardEvent virtualKeyboardEvent);

        public event EnterPressedHandler EnterPressed;

        /// <summary>
        /// Copying the event into a local first means a handler removed between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        public virtual void OnEnterPressed()
        {
            var handler = EnterPressed;
            if (handler != null) handler();
        }
        
        private bool _isManupalable;
        public bool IsManupalable
        {
            get { return _isManupalable; }
            set { _isManupalable = value; OnPropertyChanged("IsManupalable"); }
        }

        /// <summary>
        /// Key events are dropped only while this and IsManupalable are both true.
        /// </summary>
        public bool IsManipulating { get; set; }
        private ITextControl _inputTextControl;
        private EShiftState _shiftState;
        /// <summary>
        /// Restarted on the first shift press and read on the second; character keys also stop it.
        /// </summary>
        private readonly Stopwatch _stopwatch;
        private ENumberState _numberState;
        
        
        public event EscapePressedHandler EscapePressed;
        protected virtual void OnEscapePressed()
        {
            var handler = EscapePressed;
            if (handler != null) handler();
        }

        public event VirtualKeyboardEventHandler OnVirtualKeyboardEvent;
        protected virtual void OnOnVirtualKeyboardEvent(IVirtualKeyboardEvent virtualkeyboardevent)
        {
            var handler = OnVirtualKeyboardEvent;
            if (handler != null) handler(this, virtualkeyboardevent);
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

        /// <summary>
        /// When null, key events still change shift and number state and raise events, but no text
        /// is edited.
        /// </summary>
        public ITextControl InputTextControl
        {
            get { return _inputTextControl; }
            set { _inputTextControl = value;}
        }

        private bool _isEscapeKeyDisabled;
        public bool IsEscapeKeyDisabled
        {
            get { return _isEscapeKeyDisabled; }
            set { _isEscapeKeyDisabled = value; OnPropertyChanged("IsEscapeKeyDisabled"); }
        }
        /// <summary>
        /// IsManupalable is set twice and ends false, so no event is dropped until it is set to
        /// true.
        /// </summary>
        public VirtualKeyBoardViewModel()
        {
            this.IsManupalable = true;
            _stopwatch = new Stopwatch();
            ShiftState = EShiftState.UnPressed;
            NumberState = ENumberState.Disabled;
            IsEscapeKeyDisabled = false;
            IsManupalable = false;
            IsManipulating = false;
        }

        public void OnVirtualKeyBoardEvent(object sender, IVirtualKeyboardEvent virtualkeyboardevent)
        {
            // A dropped event is not forwarded to OnVirtualKeyboardEvent subscribers either.
            if (IsManipulating && IsManupalable) return;

            // Subscribers hear every accepted key, command keys included, before any text edit is
            // made.
            OnOnVirtualKeyboardEvent(virtualkeyboardevent);
            if (virtualkeyboardevent.IsCommandKey == false)
            {
                _stopwatch.Stop();

                if (_inputTextControl != null)
                {
                    var cursorPosition = _inputTextControl.CursorPosition;
                    // In this branch the insertion point is SelectionStart rather than
                    // CursorPosition; with a zero-length selection the Remove changes nothing and
                    // only the position differs.
                    if (_inputTextControl.IsTextSelectable)
                    {
                        // The character takes the place of the selection, at its start.
                        cursorPosition = _inputTextControl.SelectionStart;
                        _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Remove(_inputTextControl.SelectionStart, _inputTextControl.SelectionLength);
                        // Example: text "abcd", selection start 1, length 2, value "x" gives
                        // "axd", and the cursor ends at 2.
                        _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPosition, virtualkeyboardevent.GetValue());
                    }
                    else
                    {
                        _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPosition, virtualkeyboardevent.GetValue());                        
                    }
                    // The cursor advances one position past the insertion point.
                    cursorPosition++;
                    _inputTextControl.CursorPosition = cursorPosition;
                }

                // A single shift press applies to one character only, while a locked shift stays
                // locked.
                if (ShiftState == EShiftState.Pressed)
                {
                    ShiftState = EShiftState.UnPressed;
                }
            }
            else
            {
                switch (KeyHelper.GetSpecialKey(virtualkeyboardevent))
                {
                    case ESpecialKey.Backspace:
                        if (_inputTextControl != null)
                        {
                            var cursorPosition = _inputTextControl.CursorPosition;
                            // Empty text leaves everything unchanged, selection included.
                            if (_inputTextControl.TextTextControl.Length > 0)
                                if (_inputTextControl.IsTextSelectable && _inputTextControl.SelectionLength > 0)
                                {
                                    // After deleting a selection, the cursor stands where the
                                    // selection started.
                                    cursorPosition = _inputTextControl.SelectionStart;
                                    _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Remove(_inputTextControl.SelectionStart, _inputTextControl.SelectionLength);
                                    _inputTextControl.CursorPosition = cursorPosition;
                                }
                                else if (cursorPosition > 0)
                                {
                                    // Removes the character before the cursor: "abc" with cursor 2
                                    // becomes "ac" with cursor 1; at position 0 nothing is
                                    // removed.
                                    _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Remove(cursorPosition - 1, 1);                                
                                    cursorPosition--;
                                    _inputTextControl.CursorPosition = cursorPosition;
                                }
                        }
                        break;

                    case ESpecialKey.Numbers:
                        // Each Numbers key press flips between Disabled and Activated.
                        NumberState = NumberState == ENumberState.Disabled ? ENumberState.Activated : ENumberState.Disabled;
                        break;

                    case ESpecialKey.Enter:
                        if (_inputTextControl != null)
                        {
                            var cursorPosition = _inputTextControl.CursorPosition;
                            if (_inputTextControl.IsTextSelectable)
                            {
                                cursorPosition = _inputTextControl.SelectionStart;
                                _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Remove(_inputTextControl.SelectionStart, _inputTextControl.SelectionLength);
                                // Enter inserts "\r" in place of the selection, in the same way a
                                // character key inserts its value.
                                _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPosition, "\r");
                            }
                            else
                            {
                                _inputTextControl.TextTextControl = _inputTextControl.TextTextControl.Insert(cursorPosition, "\r");
                            }
                            cursorPosition++;
                            _inputTextControl.CursorPosition = cursorPosition;
                        }

                        // EnterPressed fires even when no text control is attached, and only after
                        // any "\r" has been inserted.
                        OnEnterPressed();
                        break;

                    case ESpecialKey.Left:
                        if (_inputTextControl != null)
                        {
                            // The return leaves the whole method; nothing follows the switch, so
                            // it acts like break.
                            if (_inputTextControl.CursorPosition < 1)
                                return;
                            _inputTextControl.CursorPosition -= 1;
                        }
                        break;

                    case ESpecialKey.Right:
                        if (_inputTextControl != null)
                        {
                            // The cursor never moves past the end of the text.
                            if (_inputTextControl.CursorPosition >= _inputTextControl.TextTextControl.Length)
                                return;
                            _inputTextControl.CursorPosition += 1;
                        }
                        break;

                    case ESpecialKey.Shift:
                        // Shift cycles UnPressed to Pressed, then on a second press to Locked if
                        // under one second passed since the first, otherwise back to UnPressed;
                        // Locked returns to UnPressed. Example: presses 0.4 s apart lock shift,
                        // presses 1.5 s apart release it.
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
                            ShiftState = _stopwatch.Elapsed.TotalSeconds < 1 ? EShiftState.Locked : EShiftState.UnPressed;
                        }
                        break;

                    case ESpecialKey.Escape:
                        // Escape only raises EscapePressed and leaves the text and the other
                        // keyboard state unchanged.
                        OnEscapePressed();
                        break;
                }
            }
        }
    }
}
