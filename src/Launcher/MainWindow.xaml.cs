namespace Launcher
{
    /// <summary>
    /// The launcher's window; its view model is a MainViewModel.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
