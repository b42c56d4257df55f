using System.Windows;
using System.Windows.Controls;

namespace Norbezo.VirtualKeyboard.View
{
    /// <summary>
    /// The application theme must define a style keyed to this type for its default look.
    /// </summary>
    public class KbTextBlock : TextBlock
    {
        /// <summary>
        /// Static, so the override runs once, before any instance exists.
        /// </summary>
        static KbTextBlock()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KbTextBlock), new FrameworkPropertyMetadata(typeof(KbTextBlock)));
        }
    }
}
