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
    /// The key that switches the numbers layout; it shows the keyboard's number state.
    /// </summary>
    public class NumberKeyViewModel : SpecialKeyViewModel
    {
        private ENumberState _numberState = ENumberState.Disabled;

        public NumberKeyViewModel() : base(ESpecialKey.Numbers)
        {
        }

        public ENumberState NumberState
        {
            get { return _numberState; }
            set { _numberState = value; OnPropertyChanged("NumberState"); }
        }

        public void OnKeyboardChanged(object sender, PropertyChangedEventArgs e)
        {
            NumberState = ((VirtualKeyBoardViewModel)sender).NumberState;
        }
    }
}
