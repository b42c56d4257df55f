namespace Launcher.Views.UiElements.Buttons
{
    /// <summary>
    /// The view of a list button view model.
    /// </summary>
    public partial class ListButtonView
    {
        public ListButtonView()
        {
            InitializeComponent();
        }
    }
}
