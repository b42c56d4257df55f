#region

using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

#endregion

namespace Bellabex.Modules.SplashScreen.Views
{
    /// <summary>
    /// Touch states the control template must define. OnApplyTemplate switches between them from
    /// the template part named "Border".
    /// </summary>
    [TemplateVisualState(Name = "Default", GroupName = "TouchState")]
    [TemplateVisualState(Name = "Over", GroupName = "TouchState")]
    [TemplateVisualState(Name = "Press", GroupName = "TouchState")]
    public class LabelButton : System.Windows.Controls.Control
    {
        #region Dependency Properties

        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(LabelButton), new PropertyMetadata(null));

        /// <summary>
        /// Registered on LabelButton itself, so this is a separate property from the Foreground
        /// that Control defines, and it accepts only a SolidColorBrush. FontWeight below is
        /// registered the same way.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(SolidColorBrush), typeof(LabelButton), new PropertyMetadata(null));

        /// <summary>
        /// Found by name in OnApplyTemplate; stays null if the template has no element named
        /// "Border".
        /// </summary>
        private System.Windows.Controls.Border _border;

        /// <summary>
        /// Identified the Geometry dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register(
                "Geometry",
                typeof(StreamGeometry),
                typeof(LabelButton),
                new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="CornerRadius" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(LabelButton),
                new PropertyMetadata(new CornerRadius()));

        /// <summary>
        ///     Identifies the <see cref="FontWeight" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register(
                "FontWeight",
                typeof(FontWeight),
                typeof(LabelButton),
                new PropertyMetadata(new FontWeight()));

        /// <summary>
        /// Identified the HoverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty =
            DependencyProperty.Register(
                "HoverBrush",
                typeof(SolidColorBrush),
                typeof(LabelButton),
                new PropertyMetadata(Brushes.Black));

        #endregion

        #region Properties
        
        public string LabelContent
        {
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that will be used to paint the foreground.
        /// </summary>
        /// <value>The brush that will fill the foreground.</value>
        public SolidColorBrush Foreground
        {
            get { return (SolidColorBrush)this.GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the geometry that defines the button's glyph.
        /// </summary>
        /// <value>The geometry that defines the button's glyph.</value>
        public StreamGeometry Geometry
        {
            get { return (StreamGeometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the degree to which the corners are rounded.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        ///     .Gets or sets the degree to which a font that can be displayed in either a bold or regular type style.
        /// </summary>
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that will be used to paint the foreground on hover state.
        /// </summary>
        /// <value>The brush that will fill the foreground when hover state.</value>
        public SolidColorBrush HoverBrush
        {
            get { return (SolidColorBrush)this.GetValue(HoverBrushProperty); }
            set { SetValue(HoverBrushProperty, value); }
        }

        #endregion Properties

        #region Static Constructor

        /// <summary>
        /// Points the default style key at LabelButton, so its theme style supplies the template
        /// and visual states.
        /// </summary>
        static LabelButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelButton), new FrameworkPropertyMetadata(typeof(LabelButton)));
        }

        #endregion Static Constructor

        #region Methods

        /// <summary>
        /// Mouse handlers are attached to the border of each applied template. Without a "Border"
        /// part the control never changes state.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = Template.FindName("Border", this) as System.Windows.Controls.Border;
            if (_border != null)
            {
                // Releasing or leaving returns to Default, so after a press the state is Default,
                // not Over, even while the pointer stays on the control.
                _border.MouseLeftButtonUp += (sender, args) => VisualStateManager.GoToState(this, "Default", true);
                _border.MouseLeave += (sender, args) => VisualStateManager.GoToState(this, "Default", true);
                _border.MouseLeftButtonDown += (sender, args) => VisualStateManager.GoToState(this, "Press", true);
                _border.MouseEnter += (sender, args) => 
                {
                    // Enters Over only while the control itself reports the pointer over it.
                    if(IsMouseOver)
                        VisualStateManager.GoToState(this, "Over", true);
                };
            }
        }

        #endregion Methods
    }
}
