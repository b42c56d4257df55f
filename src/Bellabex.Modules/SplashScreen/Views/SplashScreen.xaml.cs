using Bellabex.Modules.SplashScreen.Models;

namespace Bellabex.Modules.SplashScreen.Views
{
    /// <summary>
    /// Splash window; shows the state and the buttons of its view model.
    /// </summary>
    public partial class SplashScreen
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        public AbstractSplashScreenViewModel ViewModel
        {
            get { return DataContext as AbstractSplashScreenViewModel; }
            set { DataContext = value; }
        }
    }
}
