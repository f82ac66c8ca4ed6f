/*
 * Recolours the running WPF app. Each theme call records the variant and switches HandyControl's
 * light/dark mode; when a custom colour is given, or the mode or variant changed, it derives a
 * full palette from one base colour. The palette goes into Application.Current.Resources as paired
 * Color and Brush entries, and the primary brush then becomes HandyControl's accent colour. The
 * static base colour and CurrentVariant persist across calls, so a later call without a colour
 * rebuilds from the last base.
 */
using Fenvanex.Framework.Net.UI.WPF.Helpers;
using HandyControl.Themes;
using HandyControl.Tools;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
    public static class ThemeExtensions
    {
        /// <summary>
        /// Updated on every AppTheme_SetTheme call, including calls that rebuild no brushes.
        /// </summary>
        public static AppThemeVariant CurrentVariant { get; private set; }

        /// <summary>
        /// Base colour of the last rebuild, taken before any dark-mode lightening; null until the
        /// first rebuild.
        /// </summary>
        private static Color? _baseColor;

        /// <summary>
        /// With no custom colour, brushes are rebuilt only when light/dark or the variant actually
        /// changes, reusing the last base colour (or the current PrimaryColor resource); otherwise
        /// only the theme mode and CurrentVariant change.
        /// </summary>
        public static void AppTheme_SetTheme(bool isDark, Color? customColor = null, AppThemeVariant variant = AppThemeVariant.SoftSlate)
        {
            // Both previous values are read before they are overwritten, so the change test below
            // compares against the prior state.
            var oldVariant = CurrentVariant;
            CurrentVariant = variant;
            var oldDark = ThemeManager.Current.ApplicationTheme;
            var targetTheme = isDark ? ApplicationTheme.Dark : ApplicationTheme.Light;
            
            ThemeManager.Current.ApplicationTheme = isDark ? ApplicationTheme.Dark : ApplicationTheme.Light;

            // A custom colour rebuilds the palette on every call, even when the mode and variant
            // are unchanged.
            if (customColor.HasValue)
            {
                AppTheme_ApplyVariantBrushes(customColor.Value, isDark, variant);
            } 
            else if (oldDark != targetTheme || oldVariant != variant)
            {
                // In dark mode PrimaryColor holds the lightened variant, so the last base colour is
                // reused when known.
                if ((_baseColor ?? Application.Current.Resources["PrimaryColor"] as Color?) is Color mid)
                {
                    // Skipped when there is neither a stored base colour nor a Color under the
                    // PrimaryColor key; only the mode and CurrentVariant change then.
                    AppTheme_ApplyVariantBrushes(mid, isDark, variant);
                }
            }
        }

        public static void AppTheme_SetTheme(bool isDark, Color? customColor, bool useWhiteBackground)
        {
            // true selects PureWhite and false selects SoftSlate; no other variant can be reached
            // through this overload.
            var variant = useWhiteBackground ? AppThemeVariant.PureWhite : AppThemeVariant.SoftSlate;
            AppTheme_SetTheme(isDark, customColor, variant);
        }

        /// <summary>
        /// Each shorthand fixes one variant and forwards to the main overload.
        /// </summary>
        public static void AppTheme_SetThemeSoftSlate(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.SoftSlate);
        public static void AppTheme_SetThemeWarmIvory(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.WarmIvory);
        public static void AppTheme_SetThemeSubtleBrand(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.SubtleBrand);
        public static void AppTheme_SetThemeHighContrast(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.HighContrast);
        public static void AppTheme_SetThemePureWhite(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.PureWhite);
        public static void AppTheme_SetThemeLegacyTinted(bool isDark, Color? customColor = null) => AppTheme_SetTheme(isDark, customColor, AppThemeVariant.LegacyTinted);
        /// <summary>
        /// Builds 13 named colours from mid, the mode and the variant. Each is stored as a Color
        /// resource and as a brush under the matching Brush key, and HandyControl's accent is set
        /// last.
        /// </summary>
        private static void AppTheme_ApplyVariantBrushes(Color mid, bool isDark, AppThemeVariant variant)
        {
            var res = Application.Current.Resources;
            // Stored before lightening, so a later switch back to light mode starts from the
            // original colour and not from lightVariant.
            _baseColor = mid;
            var lightVariant = mid;

            if (isDark)
            {
                // Perceived brightness from luma weights, from 0 to 1. For example, (0,0,139)
                // gives 139×0.114/255 ≈ 0.06 and is lightened, while (255,165,0) gives
                // (76.2+96.9)/255 ≈ 0.68 and is kept as is.
                double brightness = (mid.R * 0.299 + mid.G * 0.587 + mid.B * 0.114) / 255;
                if (brightness < 0.35)
                {
                    lightVariant = ColorHelper.Interpolate(mid, Colors.White, 0.38);
                }
            }

            // In dark mode the roles flip: LightPrimaryColor is mixed from lightVariant toward
            // black and DarkPrimaryColor toward white, while in light mode both start from mid and
            // move toward white and black respectively.
            Color mediumVariant = isDark
                ? ColorHelper.Interpolate(lightVariant, Colors.Black, 0.55)
                : ColorHelper.Interpolate(mid, Colors.White, 0.88);

            Color darkVariant = isDark
                ? ColorHelper.Interpolate(lightVariant, Colors.White, 0.15)
                : ColorHelper.Interpolate(mid, Colors.Black, 0.15);

            // These have no initialisers, so every switch branch must assign its share of them
            // (the dark branches the four surfaces, the light branches all seven), or definite
            // assignment fails at compile time.
            Color regionColor, secondaryRegionColor, bgColor, borderColor;
            Color primaryText, secondaryText, thirdyText;

            if (isDark)
            {
                // HighContrast and PureWhite have no dark case and take the SoftSlate palette;
                // HighContrast differs only by a lighter border.
                switch (variant)
                {
                    case AppThemeVariant.WarmIvory:
                        bgColor = Color.FromRgb(26, 24, 22);
                        regionColor = Color.FromRgb(36, 33, 30);
                        secondaryRegionColor = Color.FromRgb(48, 44, 40);
                        borderColor = Color.FromRgb(68, 62, 56);
                        break;
                    case AppThemeVariant.SubtleBrand:
                        // Each surface mixes mid into a fixed dark grey with a factor near 1,
                        // leaving a slight brand tint.
                        bgColor = ColorHelper.Interpolate(mid, Color.FromRgb(20, 22, 26), 0.94);
                        regionColor = ColorHelper.Interpolate(mid, Color.FromRgb(28, 31, 38), 0.92);
                        secondaryRegionColor = ColorHelper.Interpolate(mid, Color.FromRgb(36, 40, 50), 0.90);
                        borderColor = ColorHelper.Interpolate(mid, Color.FromRgb(60, 66, 80), 0.85);
                        break;
                    case AppThemeVariant.LegacyTinted:
                        // Every surface here is derived from mid alone, so the whole dark palette
                        // shifts with the brand colour.
                        regionColor = ColorHelper.Interpolate(mid, Colors.Black, 0.84);
                        secondaryRegionColor = ColorHelper.Interpolate(mid, Colors.Black, 0.76);
                        bgColor = ColorHelper.Interpolate(mid, Colors.Black, 0.88);
                        borderColor = ColorHelper.Interpolate(mid, Colors.Black, 0.62);
                        break;
                    case AppThemeVariant.SoftSlate:
                    default:
                        bgColor = Color.FromRgb(22, 24, 29);
                        regionColor = Color.FromRgb(30, 34, 42);
                        secondaryRegionColor = Color.FromRgb(38, 43, 54);
                        borderColor = variant == AppThemeVariant.HighContrast ? Color.FromRgb(75, 85, 105) : Color.FromRgb(55, 62, 76);
                        break;
                }
                // Every dark variant shares these text colours; only the light variants vary them.
                primaryText = Color.FromRgb(241, 245, 249);
                secondaryText = Color.FromRgb(180, 190, 205);
                thirdyText = Color.FromRgb(120, 130, 145);
            }
            else
            {
                // Every variant has its own light case, and default also catches values outside
                // the enum.
                switch (variant)
                {
                    case AppThemeVariant.WarmIvory:
                        bgColor = Color.FromRgb(245, 243, 238);
                        regionColor = Color.FromRgb(255, 255, 255);
                        secondaryRegionColor = Color.FromRgb(237, 233, 226);
                        borderColor = Color.FromRgb(218, 211, 201);
                        primaryText = Color.FromRgb(44, 38, 34);
                        secondaryText = Color.FromRgb(87, 80, 74);
                        thirdyText = Color.FromRgb(145, 137, 130);
                        break;
                    case AppThemeVariant.SubtleBrand:
                        bgColor = ColorHelper.Interpolate(mid, Color.FromRgb(242, 244, 247), 0.95);
                        regionColor = Colors.White;
                        secondaryRegionColor = ColorHelper.Interpolate(mid, Color.FromRgb(233, 236, 240), 0.93);
                        borderColor = ColorHelper.Interpolate(mid, Color.FromRgb(205, 212, 220), 0.88);
                        primaryText = Color.FromRgb(33, 37, 41);
                        secondaryText = Color.FromRgb(73, 80, 87);
                        thirdyText = Color.FromRgb(134, 142, 150);
                        break;
                    case AppThemeVariant.HighContrast:
                        bgColor = Color.FromRgb(232, 235, 240);
                        regionColor = Colors.White;
                        secondaryRegionColor = Color.FromRgb(220, 224, 230);
                        borderColor = Color.FromRgb(170, 180, 195);
                        primaryText = Color.FromRgb(15, 23, 42);
                        secondaryText = Color.FromRgb(51, 65, 85);
                        thirdyText = Color.FromRgb(100, 116, 139);
                        break;
                    case AppThemeVariant.PureWhite:
                        // Background and regions are plain white; secondary regions, the border
                        // and all three text colours are derived from mid.
                        regionColor = Colors.White;
                        secondaryRegionColor = ColorHelper.Interpolate(mid, Colors.White, 0.94);
                        bgColor = Colors.White;
                        borderColor = ColorHelper.Interpolate(mid, Colors.White, 0.50);
                        primaryText = ColorHelper.Interpolate(mid, Colors.Black, 0.95);
                        secondaryText = ColorHelper.Interpolate(mid, Colors.Black, 0.75);
                        thirdyText = ColorHelper.Interpolate(mid, Colors.Black, 0.55);
                        break;
                    case AppThemeVariant.LegacyTinted:
                        // As in dark mode, LegacyTinted computes every surface and text colour
                        // from mid.
                        regionColor = ColorHelper.Interpolate(mid, Colors.White, 0.88);
                        secondaryRegionColor = ColorHelper.Interpolate(mid, Colors.White, 0.82);
                        bgColor = ColorHelper.Interpolate(mid, Colors.White, 0.78);
                        borderColor = ColorHelper.Interpolate(mid, Colors.White, 0.68);
                        primaryText = ColorHelper.Interpolate(mid, Colors.Black, 0.90);
                        secondaryText = ColorHelper.Interpolate(mid, Colors.Black, 0.70);
                        thirdyText = ColorHelper.Interpolate(mid, Colors.Black, 0.50);
                        break;
                    case AppThemeVariant.SoftSlate:
                    default:
                        bgColor = Color.FromRgb(240, 242, 245);
                        regionColor = Colors.White;
                        secondaryRegionColor = Color.FromRgb(230, 233, 238);
                        borderColor = Color.FromRgb(210, 215, 222);
                        primaryText = Color.FromRgb(30, 41, 59);
                        secondaryText = Color.FromRgb(71, 85, 105);
                        thirdyText = Color.FromRgb(148, 163, 184);
                        break;
                }
            }

            // PrimaryColor, AccentColor, DarkAccentColor and TitleColor all get the same value:
            // lightVariant in dark mode and mid in light mode.
            var colors = new Dictionary<string, Color>
            {
                { "PrimaryColor", isDark ? lightVariant : mid },
                { "LightPrimaryColor", mediumVariant },
                { "DarkPrimaryColor", darkVariant },
                { "AccentColor", isDark ? lightVariant : mid },
                { "DarkAccentColor", isDark ? lightVariant : mid },
                { "TitleColor", isDark ? lightVariant : mid },
                { "RegionColor", regionColor },
                { "SecondaryRegionColor", secondaryRegionColor },
                { "BackgroundColor", bgColor },
                { "BorderColor", borderColor },
                { "PrimaryTextColor", primaryText },
                { "SecondaryTextColor", secondaryText },
                { "ThirdyTextColor", thirdyText }
            };

            foreach (var kvp in colors)
            {
                // The indexer adds or replaces the entry, and DynamicResource references to it
                // pick up the new value.
                res[kvp.Key] = kvp.Value;
                // Each key contains "Color" once, so "SecondaryRegionColor" becomes
                // "SecondaryRegionBrush".
                var brushKey = kvp.Key.Replace("Color", "Brush");
                res[brushKey] = ColorHelper.ToFrozenBrush(kvp.Value);
            }

            // Reads back the brush just written for PrimaryColor, so the accent follows
            // lightVariant in dark mode.
            ThemeManager.Current.AccentColor = (Brush)res["PrimaryBrush"];
        }
    }
}
