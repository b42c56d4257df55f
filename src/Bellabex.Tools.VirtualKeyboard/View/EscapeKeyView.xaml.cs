/*
 * A user control that has no behaviour beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bellabex.Tools.VirtualKeyboard.View
{
    public partial class EscapeKeyView : UserControl
    {
        public EscapeKeyView()
        {
            this.InitializeComponent();
        }
    }
}
