/*
 * A user control with no code beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace Bellabex.Tools.VirtualKeyboard.View
{
    public partial class ShiftKeyView : UserControl
    {
        public ShiftKeyView()
        {
            this.InitializeComponent();
        }
    }
}
