using System.Windows;
using System.Windows.Controls;

namespace Norbezo
{
    /// <summary>
    /// Interaction logic for closeBtn.xaml
    /// </summary>
    public partial class CloseBtn : UserControl
    {
        public CloseBtn()
        {
            // Loads the XAML ellipse and cross; named elements stay null before this.
            InitializeComponent();
        }
    }
}
