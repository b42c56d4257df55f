/*
 * A user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bellabex.Tools.VirtualKeyboard.View
{
    public partial class EnterKeyView : UserControl
    {
        public EnterKeyView()
        {
            this.InitializeComponent();
        }
    }
}
