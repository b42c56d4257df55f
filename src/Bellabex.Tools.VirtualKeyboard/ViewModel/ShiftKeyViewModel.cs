using System.ComponentModel;

// Written once for both keyboards: Norbezo.VirtualKeyboard compiles this file with NORBEZO_VIRTUALKEYBOARD.
#if NORBEZO_VIRTUALKEYBOARD
using Norbezo.VirtualKeyboard.Event;
using Norbezo.VirtualKeyboard.Model;

namespace Norbezo.VirtualKeyboard.ViewModel
#else
using Bellabex.Tools.VirtualKeyboard.Event;
using Bellabex.Tools.VirtualKeyboard.Model;

namespace Bellabex.Tools.VirtualKeyboard.ViewModel
#endif
{
    /// <summary>
    /// The Shift key; it shows the keyboard's shift state.
    /// </summary>
    public class ShiftKeyViewModel : SpecialKeyViewModel
    {
        private EShiftState _shiftState;

        public ShiftKeyViewModel() : base(ESpecialKey.Shift)
        {
        }

        public EShiftState ShiftState
        {
            get { return _shiftState; }
            set { _shiftState = value; OnPropertyChanged("ShiftState"); }
        }

        public void OnKeyboardChanged(object sender, PropertyChangedEventArgs e)
        {
            ShiftState = ((VirtualKeyBoardViewModel)sender).ShiftState;
        }
    }
}
