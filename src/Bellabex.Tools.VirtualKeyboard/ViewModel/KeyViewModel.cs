using System.ComponentModel;

// Written once for both keyboards: Norbezo.VirtualKeyboard compiles this file with NORBEZO_VIRTUALKEYBOARD.
#if NORBEZO_VIRTUALKEYBOARD
using Norbezo.VirtualKeyboard.Model;

namespace Norbezo.VirtualKeyboard.ViewModel
#else
using Bellabex.Tools.VirtualKeyboard.Model;

namespace Bellabex.Tools.VirtualKeyboard.ViewModel
#endif
{
    /// <summary>
    /// A character key: it types KeyValue, which is NormalKey, ShiftKey while Shift is pressed or
    /// locked, and SpecialKey while the numbers layout is on.
    /// </summary>
    public class KeyViewModel : BaseKeyViewModel
    {
        private string _normalKey;
        private string _keyValue;

        public string NormalKey
        {
            get { return _normalKey; }
            set { _normalKey = value; KeyValue = value; }
        }

        public string ShiftKey { get; set; }

        public string SpecialKey { get; set; }

        public string KeyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; OnPropertyChanged("KeyValue"); }
        }

        public override bool IsCommandKey
        {
            get { return false; }
        }

        public override string GetValue()
        {
            return KeyValue;
        }

        public void OnKeyboardChanged(object sender, PropertyChangedEventArgs e)
        {
            var keyboard = (VirtualKeyBoardViewModel)sender;
            if (keyboard.NumberState == ENumberState.Activated)
            {
                KeyValue = SpecialKey;
            }
            else
            {
                KeyValue = keyboard.ShiftState == EShiftState.UnPressed ? NormalKey : ShiftKey;
            }
        }
    }
}
