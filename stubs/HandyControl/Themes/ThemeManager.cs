// Stand-in for HandyControl.Themes.ThemeManager: switches the light/dark base brushes and the accent brush in the application resources.
using System.Windows;
using System.Windows.Media;

namespace HandyControl.Themes
{
    public enum ApplicationTheme
    {
        Light,
        Dark
    }

    /// <summary>
    /// Current theme of the application: the base brushes (RegionBrush, SecondaryRegionBrush, PrimaryTextBrush,
    /// SecondaryTextBrush, BorderBrush) and AccentBrush are written in Application.Current.Resources, which the stand-in's
    /// controls and the application's styles read as dynamic resources.
    /// </summary>
    public class ThemeManager
    {
        public static ThemeManager Current { get; } = new();

        private ApplicationTheme _applicationTheme = ApplicationTheme.Light;
        private Brush _accentColor;

        public ApplicationTheme ApplicationTheme
        {
            get => _applicationTheme;
            set
            {
                _applicationTheme = value;
                bool dark = value == ApplicationTheme.Dark;
                SetBrush("RegionBrush", dark ? Color.FromRgb(0x1C, 0x1C, 0x1C) : Colors.White);
                SetBrush("SecondaryRegionBrush", dark ? Color.FromRgb(0x2D, 0x2D, 0x30) : Color.FromRgb(0xEE, 0xEE, 0xEE));
                SetBrush("PrimaryTextBrush", dark ? Color.FromRgb(0xF0, 0xF0, 0xF0) : Color.FromRgb(0x21, 0x21, 0x21));
                SetBrush("SecondaryTextBrush", dark ? Color.FromRgb(0xA0, 0xA0, 0xA0) : Color.FromRgb(0x75, 0x75, 0x75));
                SetBrush("BorderBrush", dark ? Color.FromRgb(0x44, 0x44, 0x44) : Color.FromRgb(0xE0, 0xE0, 0xE0));
            }
        }

        public Brush AccentColor
        {
            get => _accentColor;
            set
            {
                _accentColor = value;
                if (Application.Current != null) Application.Current.Resources["AccentBrush"] = value;
            }
        }

        private static void SetBrush(string key, Color color)
        {
            if (Application.Current == null) return;
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            Application.Current.Resources[key] = brush;
        }
    }
}
