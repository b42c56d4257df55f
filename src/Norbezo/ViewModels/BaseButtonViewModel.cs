using System;
using System.Windows.Input;
using Norbezo.Models;
using Prism.Commands;

namespace Norbezo.ViewModels
{
    /// <summary>
    /// Base of the button view models: the touch command raises TouchEvent with the button as sender.
    /// </summary>
    public abstract class BaseButtonViewModel : BaseViewModel
    {
        private EButtonState _buttonState;

        public event EventHandler TouchEvent;

        protected BaseButtonViewModel()
        {
            TouchCommand = new DelegateCommand(OnTouch);
        }

        public ICommand TouchCommand { get; set; }

        public EButtonState ButtonState
        {
            get { return _buttonState; }
            set
            {
                _buttonState = value;
                OnPropertyChanged("ButtonState");
            }
        }

        protected virtual void OnTouch()
        {
            TouchEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
