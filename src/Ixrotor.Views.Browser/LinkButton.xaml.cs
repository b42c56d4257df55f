using System.Windows.Controls;
using Ixrotor.ViewModels;

namespace Ixrotor.Views.Browser
{
    /// <summary>
    /// A link of the browser bar; VirtualBrowser sets its state Highlighted or NotHighlighted.
    /// </summary>
    public partial class LinkButton : UserControl
    {
        public LinkButton(string label, string url)
        {
            InitializeComponent();
            DataContext = new LinkButtonViewModel(label, url);
        }
    }
}
