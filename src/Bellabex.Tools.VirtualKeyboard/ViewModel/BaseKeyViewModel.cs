using System.Windows.Input;
using Prism.Commands;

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
    /// A key of the keyboard. Its view runs KeyCommand when the key is touched, and the key itself
    /// is sent to the subscribers of OnVirtualKeyboardEvent (the keyboard view model).
    /// </summary>
    public abstract class BaseKeyViewModel : ViewModelBase, IVirtualKeyboardEvent
    {
        public event VirtualKeyBoardViewModel.VirtualKeyboardEventHandler OnVirtualKeyboardEvent;

        protected BaseKeyViewModel()
        {
            KeyCommand = new DelegateCommand(OnKeyPressed);
        }

        public ICommand KeyCommand { get; private set; }

        public abstract bool IsCommandKey { get; }

        public abstract string GetValue();

        protected virtual void OnKeyPressed()
        {
            var handler = OnVirtualKeyboardEvent;
            if (handler != null) handler(this, this);
        }
    }
}
