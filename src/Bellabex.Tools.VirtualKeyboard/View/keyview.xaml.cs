/*
 * A key control that carries three strings as dependency properties: a normal value, a shifted
 * value and a special value. The constructor loads the XAML. A private setter-only ViewModel
 * property sets the DataContext, so bindings inside the control resolve against that KeyViewModel.
 */
using Bellabex.Tools.VirtualKeyboard.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace Bellabex.Tools.VirtualKeyboard.View
{
    public partial class KeyView : UserControl
    {
        public KeyView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// All three string properties register with BindsTwoWayByDefault. A binding that targets
        /// them writes edits back to its source unless it sets a different Mode.
        /// </summary>
        public static readonly DependencyProperty NormalKeyProperty = DependencyProperty.Register("NormalKey",
           typeof(string),
           typeof(KeyView),
           new FrameworkPropertyMetadata
           {
               BindsTwoWayByDefault = true

           });

        public string NormalKey
        {
            get { return (string)GetValue(NormalKeyProperty); }
            set { SetValue(NormalKeyProperty, value); }

        }
        public static readonly DependencyProperty ShiftKeyProperty = DependencyProperty.Register("ShiftKey",
           typeof(string),
           typeof(KeyView),
           new FrameworkPropertyMetadata
           {
               BindsTwoWayByDefault = true
           }
       );

        public string ShiftKey
        {
            get { return (string)GetValue(ShiftKeyProperty); }
            set { SetValue(ShiftKeyProperty, value); }
        }
        public static readonly DependencyProperty SpecialKeyProperty = DependencyProperty.Register("SpecialKey",
           typeof(string),
           typeof(KeyView),
           new FrameworkPropertyMetadata
           {
               BindsTwoWayByDefault = true
           }
       );

        public string SpecialKey
        {
            get { return (string)GetValue(SpecialKeyProperty); }
            set { SetValue(SpecialKeyProperty, value); }
        }
        /// <summary>
        /// This property has no getter. Assigning it replaces the DataContext, so every binding
        /// that relies on the inherited DataContext switches to the new object.
        /// </summary>
        private KeyViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

    }
}
