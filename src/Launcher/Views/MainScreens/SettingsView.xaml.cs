namespace Launcher.Views.MainScreens
{
    /// <summary>
    /// The settings: the general and the applications tabs, and the close button that saves.
    /// </summary>
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
