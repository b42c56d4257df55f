/*
 * A touch button that can act as a two-state toggle. If an AlternativeIcon is present when the
 * template is applied, each press flips Toggled. While Toggled is set and an AlternativeCommand
 * exists, a press runs AlternativeCommand instead of Command. Toggled is a plain property that
 * reports changes through the class's own INotifyPropertyChanged. The other properties carry icon
 * size, margin and corner radius for the template.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Selrolio.Common.Helpers;
using Selrolio.Core.Annotations;

namespace Selrolio.Core.Views.Buttons
{
    /// <summary>
    /// INotifyPropertyChanged is needed because Toggled is a CLR property, not a dependency
    /// property, so bindings to it need this event to update.
    /// </summary>
    public class UserZoneButton : TouchButton, System.ComponentModel.INotifyPropertyChanged
    {
        #region --------------------------------- CONSTRUCTORS

        static UserZoneButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UserZoneButton),
                                                     new FrameworkPropertyMetadata(typeof(UserZoneButton)));
        }

        #endregion

        #region --------------------------------- DEPENDENCY PROPERTIES

        /// <summary>
        /// Icon and AlternativeIcon both default to null; the null check on AlternativeIcon decides
        /// toggle mode.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(StreamGeometry), typeof(UserZoneButton),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty AlternativeIconProperty =
            DependencyProperty.Register("AlternativeIcon", typeof(StreamGeometry),
                                        typeof(UserZoneButton), new PropertyMetadata(null));

        public static readonly DependencyProperty AlternativeCommandProperty =
            DependencyProperty.Register("AlternativeCommand", typeof(ICommand), typeof(UserZoneButton),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UserZoneButton),
                                        new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.Register("IconMargin", typeof(Thickness),
                typeof(UserZoneButton), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Icon height and width default to 0.0 until a style or binding sets them.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(double),
                typeof(UserZoneButton), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double),
                typeof(UserZoneButton), new PropertyMetadata(0.0));

        #endregion

        #region --------------------------------- PROPERTIES

        public StreamGeometry Icon
        {
            get { return (StreamGeometry)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public StreamGeometry AlternativeIcon
        {
            get { return (StreamGeometry)GetValue(AlternativeIconProperty); }
            set { SetValue(AlternativeIconProperty, value); }
        }

        public ICommand AlternativeCommand
        {
            get { return (ICommand)GetValue(AlternativeCommandProperty); }
            set { SetValue(AlternativeCommandProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Thickness IconMargin
        {
            get { return (Thickness)GetValue(IconMarginProperty); }
            set { SetValue(IconMarginProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        #endregion

        #region --------------------------------- PRIVATE MEMBERS

        private bool _toggled = false;
        /// <summary>
        /// Fixed in OnApplyTemplate, so setting AlternativeIcon afterwards does not switch toggle
        /// mode until the template is applied again.
        /// </summary>
        private bool _isToggleButton = false;

        #endregion

        #region --------------------------------- PUBLIC PROPERTIES

        public bool Toggled
        {
            get => _toggled;
            set
            {
                // The setter notifies on every assignment, even when the value is unchanged, so
                // OnApplyTemplate's reset always raises a notification.
                _toggled = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region --------------------------------- PUBLIC METHODS

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each template application resets the button to its untoggled state.
            Toggled = false;
            _isToggleButton = (AlternativeIcon != null);
        }

        #endregion

        #region --------------------------------- PROTECTED METHODS

        protected override void Execute()
        {
            // Toggle button with both commands: the first press runs Command and sets Toggled, the
            // second runs AlternativeCommand and clears it. Without an AlternativeCommand, Command
            // runs on every press while Toggled still flips.
            if (!Toggled || AlternativeCommand == null)
            {
                // Both commands are called directly with a null parameter.
                Command.Execute(null);
            }
            else
            {
                AlternativeCommand.Execute(null);
            }

            // A non-toggle button leaves Toggled false, so it always takes the Command branch.
            if (_isToggleButton)
            {
                Toggled = !Toggled;
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the Toggled setter raises "Toggled"
        /// without passing a string.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
