/*
 * WPF user control whose only code-behind loads its XAML-defined layout.
 */
using System.Windows.Controls;
namespace Launcher.Views.MainScreens
{
    public partial class GeneralSettingView : UserControl
    {
        public GeneralSettingView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
