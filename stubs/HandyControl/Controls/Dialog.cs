// Stand-in for HandyControl.Controls.Dialog: shows a content centred over a dimmed host (the element registered under a
// token with Dialog.Token, or the active window) until Close is called.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace HandyControl.Controls
{
    public class Dialog : ContentControl
    {
        /// <summary>Registers the element it is set on as the host of the dialogs shown with that token.</summary>
        public static readonly DependencyProperty TokenProperty =
            DependencyProperty.RegisterAttached("Token", typeof(string), typeof(Dialog), new PropertyMetadata(null, OnTokenChanged));

        private static readonly Dictionary<string, UIElement> Hosts = new();

        private Adorner _adorner;
        private System.Windows.Window _window;

        static Dialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);
        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);

        private static void OnTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is string oldToken && Hosts.TryGetValue(oldToken, out var host) && host == d) Hosts.Remove(oldToken);
            if (e.NewValue is string newToken && d is UIElement element) Hosts[newToken] = element;
        }

        public static Dialog Show(object content, string token = null)
        {
            var dialog = new Dialog { Content = content };
            UIElement host = null;
            if (token != null) Hosts.TryGetValue(token, out host);
            var activeWindow = Application.Current.Windows.OfType<System.Windows.Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            host ??= activeWindow?.Content as UIElement;
            var layer = host != null ? AdornerLayer.GetAdornerLayer(host) : null;
            if (layer != null)
            {
                dialog._adorner = new DialogAdorner(host, dialog);
                layer.Add(dialog._adorner);
            }
            else
            {
                // Nothing to lay the dialog over: it gets a window of its own.
                dialog._window = new System.Windows.Window
                {
                    Content = dialog,
                    Owner = activeWindow,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = activeWindow != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
                };
                dialog._window.Show();
            }
            return dialog;
        }

        public void Close()
        {
            if (_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
                _adorner = null;
            }
            _window?.Close();
            _window = null;
        }

        /// <summary>Lays the dialog over the whole host.</summary>
        private sealed class DialogAdorner : Adorner
        {
            private readonly Dialog _dialog;

            public DialogAdorner(UIElement host, Dialog dialog) : base(host)
            {
                _dialog = dialog;
                AddVisualChild(dialog);
            }

            protected override int VisualChildrenCount => 1;
            protected override Visual GetVisualChild(int index) => _dialog;

            protected override Size MeasureOverride(Size constraint)
            {
                _dialog.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _dialog.Arrange(new Rect(AdornedElement.RenderSize));
                return finalSize;
            }
        }
    }
}
