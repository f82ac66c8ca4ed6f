// Stand-in for HandyControl.Controls.PasswordBox: a control wrapping WPF's sealed PasswordBox and exposing its password.
using System.Windows.Controls;

namespace HandyControl.Controls
{
    public class PasswordBox : ContentControl
    {
        private readonly System.Windows.Controls.PasswordBox _passwordBox = new();

        public PasswordBox()
        {
            Focusable = false;
            Content = _passwordBox;
        }

        public string Password
        {
            get => _passwordBox.Password;
            set => _passwordBox.Password = value;
        }
    }
}
