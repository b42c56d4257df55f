/*
 * Drives two virtual keyboard view models through their key commands against an in-memory text
 * box, then checks the resulting text and caret. A key reaches the text only once its
 * OnVirtualKeyboardEvent is subscribed to the keyboard's handler. Keys whose label or behaviour
 * follows the keyboard's mode (shift, numbers, escape disabled) must also listen to the keyboard's
 * PropertyChanged. The tests cover shift and number modes, caret moves, deletion, replacing a
 * selection and event forwarding. They also check that the second keyboard library applies the
 * same selection rules.
 */
using System.Collections.Generic;
using Norbezo.VirtualKeyboard;
using Norbezo.VirtualKeyboard.Event;
using Norbezo.VirtualKeyboard.Model;
using Norbezo.VirtualKeyboard.ViewModel;
using Xunit;
using Bx = Bellabex.Tools.VirtualKeyboard;

namespace Keyboard.Tests
{
    // A text box as the keyboard sees it: changing the text drops the selection.
    class TextControl : ITextControl, Bx.Model.ITextControl
    {
        private string _text = "";
        public string TextTextControl { get { return _text; } set { _text = value; SelectionLength = 0; } }
        public int CursorPosition { get; set; }
        public bool IsTextSelectable { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
    }

    public class KeyboardTests
    {
        // The keys wired to the keyboard as VirtualKeyboardView.InitializeKeys wires them.
        readonly VirtualKeyBoardViewModel _kb = new VirtualKeyBoardViewModel();
        readonly TextControl _text = new TextControl();

        /// <summary>
        /// Every key writes into this control. xUnit creates a new instance per test, so neither
        /// keyboards nor text carry over between tests.
        /// </summary>
        public KeyboardTests() { _kb.InputTextControl = _text; }

        KeyViewModel Key(string normal, string shift = null, string special = null)
        {
            var key = new KeyViewModel { NormalKey = normal, ShiftKey = shift, SpecialKey = special };
            // This first subscription sends the key's press to the keyboard. The second lets the
            // key switch between its normal, shift and special values when the keyboard's mode
            // changes.
            key.OnVirtualKeyboardEvent += _kb.OnVirtualKeyBoardEvent;
            _kb.PropertyChanged += key.OnKeyboardChanged;
            return key;
        }

        /// <summary>
        /// This only wires the press to the keyboard. A special key that must follow mode changes
        /// also needs a PropertyChanged subscription from the caller, as shift and escape get.
        /// </summary>
        T Special<T>(T key) where T : BaseKeyViewModel
        {
            key.OnVirtualKeyboardEvent += _kb.OnVirtualKeyBoardEvent;
            return key;
        }

        static void Press(params BaseKeyViewModel[] keys)
        {
            // Commands run in argument order, so each press sees the mode left by the one before
            // it.
            foreach (var key in keys) key.KeyCommand.Execute(null);
        }

        [Fact]
        public void TypesLettersShiftedLockedAndDigits()
        {
            var a = Key("a", "A", "1");
            var b = Key("b", "B", "2");
            var shift = new ShiftKeyViewModel();
            _kb.PropertyChanged += shift.OnKeyboardChanged;
            Special(shift);
            var numbers = Special(new NumberKeyViewModel());

            // One shift press applies to the next letter only, so a, shift, b, a gives "aBa".
            Press(a, shift, b, a);
            Assert.Equal("aBa", _text.TextTextControl);
            // Two presses lock shift, so a and b give "AB". The third press returns shift to
            // UnPressed, so the last b is lowercase, adding "ABb" in all.
            Press(shift, shift, a, b, shift, b);
            Assert.Equal(EShiftState.UnPressed, shift.ShiftState);
            Assert.Equal("aBaABb", _text.TextTextControl);
            // The number key makes a and b type their special "1" and "2". Pressing it again
            // restores "a", giving nine characters with the caret at the end.
            Press(numbers, a, b, numbers, a);
            Assert.Equal("aBaABb12a", _text.TextTextControl);
            Assert.Equal(9, _text.CursorPosition);
        }

        [Fact]
        public void EditsAtCursorAndOverSelection()
        {
            var x = Key("x");
            var back = Special(new SpecialKeyViewModel(ESpecialKey.Backspace));
            var left = Special(new SpecialKeyViewModel(ESpecialKey.Left));
            var right = Special(new SpecialKeyViewModel(ESpecialKey.Right));
            _text.TextTextControl = "abc";
            _text.CursorPosition = 0;

            // From 0, Left stays at 0 and two Rights reach 2. x is inserted there ("abxc", caret
            // 3), Right reaches 4 and the second Right stays at the end. Backspace then removes
            // "c".
            Press(left, right, right, x, right, right, back);
            Assert.Equal("abx", _text.TextTextControl);
            Assert.Equal(3, _text.CursorPosition);

            _text.IsTextSelectable = true;
            _text.CursorPosition = 1; _text.SelectionStart = 1; _text.SelectionLength = 2;
            // The selection "bx" of "abx" is replaced by x, leaving the caret just past it at 2.
            Press(x);
            Assert.Equal("ax", _text.TextTextControl);
            Assert.Equal(2, _text.CursorPosition);

            _text.CursorPosition = 0; _text.SelectionStart = 0; _text.SelectionLength = 1;
            // The first Backspace deletes the selected "a". Setting the text clears the selection,
            // so the second Backspace, at position 0, deletes nothing.
            Press(back, back);
            Assert.Equal("x", _text.TextTextControl);
            Assert.Equal(0, _text.CursorPosition);

            // The caret at the selection's end: each key acts where the selection started.
            _text.TextTextControl = "abcdef";
            var enter = Special(new SpecialKeyViewModel(ESpecialKey.Enter));
            foreach (var key in new BaseKeyViewModel[] { x, enter, back })
            {
                // Caret and selection are reset before each key. x replaces "bc" ("axdef"), Enter
                // replaces "xd" with "\r", and Backspace removes "\re", leaving "af" with the
                // caret at 1.
                _text.CursorPosition = 3; _text.SelectionStart = 1; _text.SelectionLength = 2;
                Press(key);
            }
            Assert.Equal("af", _text.TextTextControl);
            Assert.Equal(1, _text.CursorPosition);
        }

        [Fact]
        public void ForwardsKeysAndRaisesEnterAndEscape()
        {
            var sent = new List<string>();
            // Command keys are recorded by their special-key name, text keys by their value.
            _kb.OnVirtualKeyboardEvent += (s, e) => sent.Add(e.IsCommandKey ? KeyHelper.GetSpecialKey(e).ToString() : e.GetValue());
            int enter = 0, escape = 0;
            _kb.EnterPressed += () => enter++;
            _kb.EscapePressed += () => escape++;
            var escapeKey = new EscapeKeyViewModel();
            // The escape key listens to the keyboard so that it learns when IsEscapeKeyDisabled
            // changes.
            _kb.PropertyChanged += escapeKey.OnKeyboardChanged;

            Press(Key("a"), Special(new SpecialKeyViewModel(ESpecialKey.Enter)), Special(escapeKey));
            _kb.IsEscapeKeyDisabled = true;
            // With escape disabled, this press is neither forwarded nor counted, so the checks
            // below see a single escape.
            Press(escapeKey);

            Assert.Equal(new[] { "a", "Enter", "Escape" }, sent);
            // Enter is forwarded and also writes "\r" into the text; escape writes nothing.
            Assert.Equal("a\r", _text.TextTextControl);
            Assert.Equal(1, enter);
            Assert.Equal(1, escape);
        }

        [Fact]
        public void BellabexKeyboardTypes()
        {
            var kb = new Bx.ViewModel.VirtualKeyBoardViewModel { InputTextControl = _text };
            var a = new Bx.ViewModel.KeyViewModel { NormalKey = "a", ShiftKey = "A", SpecialKey = "1" };
            var numbers = new Bx.ViewModel.NumberKeyViewModel();
            var back = new Bx.ViewModel.SpecialKeyViewModel(Bx.Event.ESpecialKey.Backspace);
            foreach (var key in new Bx.ViewModel.BaseKeyViewModel[] { a, numbers, back }) key.OnVirtualKeyboardEvent += kb.OnVirtualKeyBoardEvent;
            // Only the letter key listens for mode changes here, which is enough for the number
            // key to make it type "1".
            kb.PropertyChanged += a.OnKeyboardChanged;

            // a types "a" and the number key switches mode, so a types "1". Backspace removes that
            // "1", and a types "1" again, giving "a1".
            foreach (var key in new Bx.ViewModel.BaseKeyViewModel[] { a, numbers, a, back, a }) key.KeyCommand.Execute(null);
            Assert.Equal("a1", _text.TextTextControl);

            // The caret at the selection's end: each key acts where the selection started.
            _text.TextTextControl = "abcdef";
            _text.IsTextSelectable = true;
            var enter = new Bx.ViewModel.SpecialKeyViewModel(Bx.Event.ESpecialKey.Enter);
            enter.OnVirtualKeyboardEvent += kb.OnVirtualKeyBoardEvent;
            // Number mode is still on, so a types "1" over "bc". Enter replaces "1d" with "\r" and
            // Backspace removes "\re", giving the same "af" as the first keyboard.
            foreach (var key in new Bx.ViewModel.BaseKeyViewModel[] { a, enter, back })
            {
                _text.CursorPosition = 3; _text.SelectionStart = 1; _text.SelectionLength = 2;
                key.KeyCommand.Execute(null);
            }
            Assert.Equal("af", _text.TextTextControl);
            Assert.Equal(1, _text.CursorPosition);
        }
    }
}
