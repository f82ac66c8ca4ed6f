// Stand-in for HandyControl.Tools.ConfigHelper: the language of the stand-in's own texts and the default window style.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace HandyControl.Tools
{
    public class ConfigHelper
    {
        public static ConfigHelper Instance { get; } = new();

        private bool _windowStyleSet;

        /// <summary>Language of the texts the controls show themselves (button captions).</summary>
        public CultureInfo Lang { get; private set; } = CultureInfo.CurrentUICulture;

        public void SetLang(string lang)
        {
            Lang = new CultureInfo(lang);
        }

        /// <summary>
        /// Gives every window (plain WPF or HandyControl.Controls.Window) a default style taking its background and text
        /// colour from the theme brushes (RegionBrush, PrimaryTextBrush). Only the first call has effect.
        /// </summary>
        public void SetWindowDefaultStyle()
        {
            if (_windowStyleSet) return;
            _windowStyleSet = true;
            var style = new Style(typeof(Window));
            style.Setters.Add(new Setter(Control.BackgroundProperty, new DynamicResourceExtension("RegionBrush")));
            style.Setters.Add(new Setter(Control.ForegroundProperty, new DynamicResourceExtension("PrimaryTextBrush")));
            FrameworkElement.StyleProperty.OverrideMetadata(typeof(Window), new FrameworkPropertyMetadata(style));
        }

        /// <summary>Caption in the configured language (French or English).</summary>
        internal static string Text(string french, string english)
            => Instance.Lang.TwoLetterISOLanguageName == "fr" ? french : english;
    }
}
