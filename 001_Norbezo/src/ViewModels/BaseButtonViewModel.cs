using System;
using System.Windows.Input;
using Norbezo.Models;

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
            TouchCommand = new TouchCommandImpl(this);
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

        private class TouchCommandImpl : ICommand
        {
            private readonly BaseButtonViewModel _owner;

            public TouchCommandImpl(BaseButtonViewModel owner)
            {
                _owner = owner;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _owner.OnTouch();
        }
    }
}
