using System.ComponentModel;

// Written once for both keyboards: Norbezo.VirtualKeyboard compiles this file with NORBEZO_VIRTUALKEYBOARD.
#if NORBEZO_VIRTUALKEYBOARD
using Norbezo.VirtualKeyboard.Event;

namespace Norbezo.VirtualKeyboard.ViewModel
#else
using Bellabex.Tools.VirtualKeyboard.Event;

namespace Bellabex.Tools.VirtualKeyboard.ViewModel
#endif
{
    /// <summary>
    /// The Escape key; it sends nothing while the keyboard's IsEscapeKeyDisabled is set.
    /// </summary>
    public class EscapeKeyViewModel : SpecialKeyViewModel
    {
        private bool _isDisabled;

        public EscapeKeyViewModel() : base(ESpecialKey.Escape)
        {
        }

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { _isDisabled = value; OnPropertyChanged("IsDisabled"); }
        }

        public void OnKeyboardChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDisabled = ((VirtualKeyBoardViewModel)sender).IsEscapeKeyDisabled;
        }

        protected override void OnKeyPressed()
        {
            if (!IsDisabled) base.OnKeyPressed();
        }
    }
}
