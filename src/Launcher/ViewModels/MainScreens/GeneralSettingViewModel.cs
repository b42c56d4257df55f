/*
 * Hosts the interface and account settings screens as two regions and switches between them when
 * their list buttons are touched. The constructor builds both child view models and subscribes one
 * shared handler to both buttons' TouchEvent. It then makes the interface screen the current
 * region and runs that screen's button command, so the handlers are attached before that command
 * runs. Each switch marks the chosen button Touched and the other Default. Save is forwarded to
 * the interface screen.
 */
using Launcher.ViewModels.UiElements.Buttons;

namespace Launcher.ViewModels.MainScreens
{
    public class GeneralSettingViewModel : Models.Container, Models.IRegion
    {
        private TabButtonViewModel _tabButton;

        public TabButtonViewModel TabButton
        {
            get => _tabButton;
            set
            {
                _tabButton = value;
                OnPropertyChanged(nameof(TabButton));
            }
        }

        private InterfaceScreenViewModel _interfaceScreenViewModel;

        public InterfaceScreenViewModel InterfaceScreenViewModel
        {
            get => _interfaceScreenViewModel;
            set
            {
                _interfaceScreenViewModel = value;
                OnPropertyChanged(nameof(InterfaceScreenViewModel));
            }
        }

        private AccountScreenViewModel _accountScreenViewModel;

        public AccountScreenViewModel AccountScreenViewModel
        {
            get => _accountScreenViewModel;
            set
            {
                _accountScreenViewModel = value;
                OnPropertyChanged(nameof(AccountScreenViewModel));
            }
        }

        public GeneralSettingViewModel()
        {
            TabButton = new TabButtonViewModel();
            InterfaceScreenViewModel = new InterfaceScreenViewModel();
            AccountScreenViewModel = new AccountScreenViewModel();

            // One handler serves both buttons. It tells them apart only by comparing the sender
            // with the interface screen's button, so any other sender takes the account branch.
            InterfaceScreenViewModel.ListButton.TouchEvent += OnTabButtonTouch;
            AccountScreenViewModel.ListButton.TouchEvent += OnTabButtonTouch;

            CurrentRegion = InterfaceScreenViewModel;

            InterfaceScreenViewModel.ListButton.TouchCommand.Execute(null);
        }

        private void OnTabButtonTouch(object sender, System.EventArgs e)
        {
            if (CurrentRegion == sender) return;
            // The two branches mirror each other: the touched button goes to Touched, the other to
            // Default, and the matching screen becomes CurrentRegion. This keeps exactly one
            // button highlighted.
            if (sender == InterfaceScreenViewModel.ListButton)
            {
                InterfaceScreenViewModel.ListButton.ButtonState = Norbezo.Models.EButtonState.Touched;
                AccountScreenViewModel.ListButton.ButtonState = Norbezo.Models.EButtonState.Default;
                CurrentRegion = InterfaceScreenViewModel;

                System.Console.WriteLine(System.GC.GetTotalMemory(false) + " Interface setting opened");
            }
            else
            {
                InterfaceScreenViewModel.ListButton.ButtonState = Norbezo.Models.EButtonState.Default;
                AccountScreenViewModel.ListButton.ButtonState = Norbezo.Models.EButtonState.Touched;
                CurrentRegion = AccountScreenViewModel;

                System.Console.WriteLine(System.GC.GetTotalMemory(false) + " Account setting opened");
            }
        }
        


        /// <summary>
        /// Only the interface screen is asked to save here. Its Save writes the logo and background
        /// paths into GlobalSettings.
        /// </summary>
        public void Save()
        {
            InterfaceScreenViewModel.Save();

        }
    }
}
