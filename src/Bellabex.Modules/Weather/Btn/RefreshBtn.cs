/*
 * Declares a templated control that adds no members; its static constructor makes WPF look up the
 * control's default style by the RefreshBtn type.
 */
namespace Bellabex.Modules.Weather.Btn
{
    #region

    using System.Windows.Controls;

    using Button = System.Windows.Controls.Button;
    using FrameworkPropertyMetadata = System.Windows.FrameworkPropertyMetadata;

    #endregion

    public class RefreshBtn : Control
    {
        #region Static Constructors
        
        static RefreshBtn()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RefreshBtn), new FrameworkPropertyMetadata(typeof(RefreshBtn)));
        }

        #endregion
    }
}
