/*
 * Wraps an action and a label as a bindable button: the constructor turns the action into a Prism
 * DelegateCommand, and Content notifies on each set. CloseButton builds a new instance on every
 * read, whose command shuts down the running WPF application.
 */
using System;
using System.Windows.Input;
using Norbezo.ViewModels;
using Prism.Commands;

namespace Bellabex.Modules.SplashScreen.ViewModels
{
    public class ButtonViewModel : BaseViewModel
    {
        public ICommand ExecuteActionCommand { get; set; }

        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public ButtonViewModel(Action action, string label)
        {
            ExecuteActionCommand = new DelegateCommand(action);
            Content = label;
        }

        public static ButtonViewModel CloseButton
        {
            get { return new ButtonViewModel(() => System.Windows.Application.Current.Shutdown(), "X"); }
        }
    }
}
