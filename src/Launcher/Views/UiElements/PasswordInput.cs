using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.Views.UiElements
{
    /// <summary>
    /// A password box whose typed password can be bound (Password) and emptied (ResetPassword).
    /// </summary>
    public class PasswordInput : Decorator
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
            "Password", typeof(SecureString), typeof(PasswordInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        private readonly PasswordBox _box = new PasswordBox();

        public PasswordInput()
        {
            Child = _box;
            _box.PasswordChanged += (s, e) => Password = _box.SecurePassword;
        }

        public SecureString Password
        {
            get { return (SecureString)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public void ResetPassword()
        {
            _box.Clear();
        }

        // A password set to null by the view model empties the box.
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (PasswordInput)d;
            if (e.NewValue == null && input._box.SecurePassword.Length > 0)
                input._box.Clear();
        }
    }
}
