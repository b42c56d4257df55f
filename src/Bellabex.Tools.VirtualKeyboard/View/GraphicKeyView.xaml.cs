/*
 * A key control that exposes a text value, a special-key flag, a Canvas graphic and its own brush
 * as dependency properties, so that XAML and bindings can set them. The constructor only loads the
 * XAML. The control keeps no other state and runs no code of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace Bellabex.Tools.VirtualKeyboard.View
{
    public partial class GraphicKeyView : UserControl
    {
        /// <summary>
        /// Bindings that target this property default to TwoWay mode, so changes made on the
        /// control flow back to the bound source without setting Mode explicitly.
        /// </summary>
        public static readonly DependencyProperty KeyValueProperty = DependencyProperty.Register("KeyValue"
            , typeof(string), typeof(GraphicKeyView)
            , new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            });

        public string KeyValue
        {
            get { return (string)GetValue(KeyValueProperty); }
            set { SetValue(KeyValueProperty, value); }
        }

        /// <summary>
        /// A bool dependency property whose default is false. Like KeyValue, its bindings are
        /// TwoWay by default.
        /// </summary>
        public static readonly DependencyProperty IsSpecialKeyProperty = DependencyProperty.Register("IsSpecialKey"
            , typeof(bool), typeof(GraphicKeyView)
            , new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            });

        public bool IsSpecialKey
        {
            get { return (bool)GetValue(IsSpecialKeyProperty); }
            set { SetValue(IsSpecialKeyProperty, value); }
        }

        /// <summary>
        /// Holds a Canvas element rather than a path or image source. A Canvas is a visual, so one
        /// instance can appear in only one place in the visual tree at a time.
        /// </summary>
        public static readonly DependencyProperty GraphicKeyProperty = DependencyProperty.Register("GraphicKey"
            , typeof(Canvas), typeof(GraphicKeyView)
            , new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true
            });

        public Canvas GraphicKey
        {
            get { return (Canvas)GetValue(GraphicKeyProperty); }
            set { SetValue(GraphicKeyProperty, value); }
        }
        /// <summary>
        /// This is a separate property that hides the Background inherited from Control. Values set
        /// through it do not change Control.Background. Its default is one gradient brush, held by
        /// the metadata and used by every instance that has no Background of its own.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty
           .Register("Background", typeof(Brush), typeof(GraphicKeyView)
           , new UIPropertyMetadata
           {

               DefaultValue = new LinearGradientBrush
               {
                   StartPoint = new Point(0.5, 0),
                   EndPoint = new Point(0.5, 1),
                   GradientStops =
                   {
                       new GradientStop((Color)ColorConverter.ConvertFromString("#FFA1A6B3"), 0.0185),
                       new GradientStop((Color)ColorConverter.ConvertFromString("#FF565860"), 0.9678),
                       new GradientStop((Color)ColorConverter.ConvertFromString("#FF6D7079"), 0.0295),
                       new GradientStop((Color)ColorConverter.ConvertFromString("#FF47494F"), 0.9582)
                   }
               }
           });
        /// <summary>
        /// The new modifier makes code that is typed as GraphicKeyView use this property. Code that
        /// is typed as Control or a base class still reaches the inherited Background.
        /// </summary>
        public new Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        public GraphicKeyView()
        {

            this.InitializeComponent();
        }
    }
}
