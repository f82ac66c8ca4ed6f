/*
 * Converts between Color, SolidColorBrush and text, using a fallback color instead of an exception
 * for blank or unparsable input.
 */
using System;
using System.Windows.Media;

namespace Fenvanex.Framework.Net.UI.WPF.Extensions;

public static class ColorExtensions
{
	public static string ToHex(this Color color, bool includeAlpha = true)
	{
		// Each channel gets two uppercase hex digits: Colors.Red gives "#FFFF0000", or "#FF0000"
		// without alpha.
		return includeAlpha ? $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}" : $"#{color.R:X2}{color.G:X2}{color.B:X2}";
	}

	public static string ToHexa(this SolidColorBrush? brush, bool includeAlpha = true)
	{
		// A null brush gives transparent black in eight digits, even when includeAlpha is false.
		return brush is null ? "#00000000" : brush.Color.ToHex(includeAlpha);
	}

	public static SolidColorBrush ToSolidColorBrush(this string hexaColor, Color? fallbackColor = null)
	{
		SolidColorBrush brush = new SolidColorBrush(hexaColor.FromHexa(fallbackColor ?? Colors.Transparent));
		if (brush.CanFreeze)
		{
			brush.Freeze();
		}
		return brush;
	}

	public static Color FromHexa(this string hexaColor, Color fallbackColor = default)
	{
		if (string.IsNullOrWhiteSpace(hexaColor))
			return fallbackColor;

		try
		{
			// ColorConverter accepts named colors as well as hex forms such as "#RGB" or
			// "#AARRGGBB".
			return ColorConverter.ConvertFromString(hexaColor.Trim()) is Color c
				? c
				: fallbackColor;
		}
		catch (FormatException)
		{
			return fallbackColor;
		}
	}
}
