/*
 * A tab button with a selected flag and two brushes, one for the icon and one for the tab, plus a
 * typed wrapper over its DataContext. The default brushes come from application resources keyed by
 * MainScreen, and the type initializer resolves them.
 */
using System.Windows;
using System.Windows.Media;
using Selrolio.Common.Helpers;
using Selrolio.Core.ViewModels.UiElements;

namespace Selrolio.Core.Views.Buttons
{
    public class TabButton : TouchButton
    {
        #region --------------------------------- DEPENDENCY PROPERTIES

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
                typeof(TabButton), new PropertyMetadata(false));

        /// <summary>
        /// FindResource runs once, when the static field is set up, so Application.Current and the
        /// "MainColor" resource must exist before the first TabButton is used. Every instance then
        /// shares that one brush object as its default.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.Register("IconColor", typeof(SolidColorBrush),
                typeof(TabButton),
                new PropertyMetadata(Application.Current.FindResource(
                                          new ComponentResourceKey(typeof(MainScreen), "MainColor"))));

        /// <summary>
        /// Same rule as IconColor, using the "BackgroundTab" resource.
        /// </summary>
        public static readonly DependencyProperty TabColorProperty =
            DependencyProperty.Register("TabColor", typeof(SolidColorBrush),
                typeof(TabButton),
                new PropertyMetadata(Application.Current.FindResource(
                                          new ComponentResourceKey(typeof(MainScreen), "BackgroundTab"))));

        #endregion

        #region --------------------------------- PROPERTIES

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public SolidColorBrush IconColor
        {
            get { return (SolidColorBrush)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public SolidColorBrush TabColor
        {
            get { return (SolidColorBrush)GetValue(TabColorProperty); }
            set { SetValue(TabColorProperty, value); }
        }

        /// <summary>
        /// Returns null when DataContext is any other type. Setting it replaces the DataContext,
        /// which also changes the inherited binding source for the button's content.
        /// </summary>
        public TabButtonViewModel ViewModel
        {
            get { return DataContext as TabButtonViewModel; }
            set { DataContext = value; }
        }

        #endregion

        #region --------------------------------- CONSTRUCTORS

        static TabButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabButton),
                                                     new FrameworkPropertyMetadata(typeof(TabButton)));
        }

        #endregion
    }
}
