// Stand-in for HandyControl.Controls.Growl: a panel of notification messages. Messages go to the Growl registered under
// their token (its Token, empty by default); messages with no such Growl go to a global one in a topmost window in the
// top right corner of the screen. Info and Success messages close by themselves after a few seconds, the others when
// their close button is clicked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using HandyControl.Data;

namespace HandyControl.Controls
{
    public class Growl : ItemsControl
    {
        public static readonly DependencyProperty TokenProperty =
            DependencyProperty.Register(nameof(Token), typeof(string), typeof(Growl), new PropertyMetadata(string.Empty, OnTokenChanged));

        private static readonly TimeSpan AutoCloseDelay = TimeSpan.FromSeconds(6);
        private static readonly Dictionary<string, Growl> Panels = new();
        private static Growl _global;
        private static System.Windows.Window _globalWindow;

        private readonly bool _isGlobal;

        public Growl() : this(false) { }

        private Growl(bool isGlobal)
        {
            _isGlobal = isGlobal;
            Loaded += (s, e) => Register(Token);
            Unloaded += (s, e) => Unregister(Token);
        }

        public string Token
        {
            get => (string)GetValue(TokenProperty);
            set => SetValue(TokenProperty, value);
        }

        private static void OnTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var growl = (Growl)d;
            if (!growl.IsLoaded) return;
            growl.Unregister(e.OldValue as string);
            growl.Register(e.NewValue as string);
        }

        private void Register(string token)
        {
            if (!_isGlobal) Panels[token ?? string.Empty] = this;
        }

        private void Unregister(string token)
        {
            if (!_isGlobal && Panels.TryGetValue(token ?? string.Empty, out var growl) && growl == this) Panels.Remove(token ?? string.Empty);
        }

        public static void Info(GrowlInfo info) => Show(info, Color.FromRgb(0x32, 0x6C, 0xF3), true);
        public static void Success(GrowlInfo info) => Show(info, Color.FromRgb(0x2D, 0xB8, 0x4D), true);
        public static void Warning(GrowlInfo info) => Show(info, Color.FromRgb(0xE9, 0xAF, 0x20), false);
        public static void Error(GrowlInfo info) => Show(info, Color.FromRgb(0xDB, 0x33, 0x40), false);
        public static void Fatal(GrowlInfo info) => Show(info, Color.FromRgb(0x6E, 0x10, 0x18), false);

        /// <summary>Removes the messages of the Growl registered under the token.</summary>
        public static void Clear(string token) => OnUiThread(() =>
        {
            if (Panels.TryGetValue(token ?? string.Empty, out var growl)) growl.Items.Clear();
        });

        /// <summary>Removes the messages of the global Growl.</summary>
        public static void ClearGlobal() => OnUiThread(() =>
        {
            _global?.Items.Clear();
            CloseGlobalIfEmpty();
        });

        private static void Show(GrowlInfo info, Color color, bool autoClose) => OnUiThread(() =>
        {
            if (!Panels.TryGetValue(info.Token ?? string.Empty, out var growl)) growl = GetGlobal();
            var close = new Button { Content = "✕", Padding = new Thickness(4, 0, 4, 0), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            DockPanel.SetDock(close, Dock.Right);
            var text = new TextBlock { Text = info.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White };
            var message = new Border
            {
                Background = new SolidColorBrush(color),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(10, 6, 6, 6),
                Margin = new Thickness(6),
                Width = 320,
                Child = new DockPanel { Children = { close, text } }
            };
            close.Click += (s, e) => Remove(growl, message);
            growl.Items.Insert(0, message);
            if (autoClose)
            {
                var timer = new DispatcherTimer { Interval = AutoCloseDelay };
                timer.Tick += (s, e) => { timer.Stop(); Remove(growl, message); };
                timer.Start();
            }
        });

        private static void Remove(Growl growl, object message)
        {
            growl.Items.Remove(message);
            if (growl._isGlobal) CloseGlobalIfEmpty();
        }

        /// <summary>The global window closes once it has no message, so it never keeps the application running.</summary>
        private static void CloseGlobalIfEmpty()
        {
            if (_global == null || _global.Items.Count > 0) return;
            _globalWindow.Close();
            _global = null;
            _globalWindow = null;
        }

        private static Growl GetGlobal()
        {
            if (_global != null) return _global;
            _global = new Growl(true);
            var window = _globalWindow = new System.Windows.Window
            {
                Content = _global,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.SizeChanged += (s, e) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Top;
            };
            window.Show();
            return _global;
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess()) action();
            else dispatcher.BeginInvoke(action);
        }
    }
}
