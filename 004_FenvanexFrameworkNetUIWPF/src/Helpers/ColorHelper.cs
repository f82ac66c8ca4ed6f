using Fenvanex.Framework.Net.UI.WPF.Extensions;
using System;
using System.Globalization;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

/// <summary>
/// Hex color parsing and conversion helpers; invalid input always yields black instead of an
/// exception.
/// </summary>
public static class ColorHelper
{
	/// <summary>
	/// Convertit une couleur d'encodage hexadécimal en couleur WPF.
	/// </summary>
	public static Color HexToColor(string hexColor)
	{
		// Empty input gives black, as do unparsable digits and unsupported lengths.
		if (string.IsNullOrWhiteSpace(hexColor)) return Colors.Black;

		var span = hexColor.AsSpan();
		// The leading # is optional.
		if (span[0] == '#') span = span[1..];

		try
		{
			// Accepts 8 (AARRGGBB), 6 or 3 digits; the short form doubles each digit, so F0A
			// becomes FF00AA.
			return span.Length switch
			{
				8 => Color.FromArgb( // AARRGGBB
					byte.Parse(span[..2], NumberStyles.HexNumber), byte.Parse(span.Slice(2, 2), NumberStyles.HexNumber),
					byte.Parse(span.Slice(4, 2), NumberStyles.HexNumber),
					byte.Parse(span.Slice(6, 2), NumberStyles.HexNumber)),
				6 => Color.FromRgb( // RRGGBB
					byte.Parse(span[..2], NumberStyles.HexNumber), byte.Parse(span.Slice(2, 2), NumberStyles.HexNumber),
					byte.Parse(span.Slice(4, 2), NumberStyles.HexNumber)),
				3 => Color.FromRgb( // RGB
					byte.Parse(new string(span[0], 2), NumberStyles.HexNumber),
					byte.Parse(new string(span[1], 2), NumberStyles.HexNumber),
					byte.Parse(new string(span[2], 2), NumberStyles.HexNumber)),
				_ => Colors.Black
			};
		}
		catch
		{
			// An invalid hex digit makes byte.Parse throw and ends here.
			return Colors.Black;
		}
	}

	/// <summary>
	/// Inverse la couleur passée en paramètre en HEXA.
	/// </summary>
	/// <param name="hexColor">La couleur au format hexalogique.</param>
	/// <returns>LA couleur en HEXA selon l'inverse du</returns>
	public static string InvertColor(string? hexColor)
	{
		// Empty input returns opaque black; unparsable text becomes black in HexToColor and
		// inverts to white.
		if (string.IsNullOrEmpty(hexColor)) return "#FF000000";
		var color = HexToColor(hexColor);
		// Alpha is kept and each channel is complemented, e.g. red 0x20 becomes 0xDF.
		return Color.FromArgb(color.A, (byte)~color.R, (byte)~color.G, (byte)~color.B).ToHex(true);
	}

	/// <summary>
	/// Propose une couleur qui s'adapte à celle passée en paramètre.
	/// </summary>
	/// <param name="hexColor">La couleur au format HEXA.</param>
	/// <returns>La couleur adaptée à la couleur passée en paramètre.</returns>
	public static string IdealTextColor(string? hexColor)
	{
		// Null gives white text; otherwise luminosity is a weighted channel sum, e.g. pure red
		// gives 0.299, which is not above 0.5, so white.
		if (hexColor is null) return "#FFFFFFFF";

		// 1. Conversion de l'entrée
		var color = HexToColor(hexColor);

		// 2. Calcul de la luminosité relative (Standard W3C pour l'accessibilité)
		double luminosity = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;

		// 3. Retour du résultat au format attendu (Type String)
		return luminosity > 0.5
			? "#FF000000" // Couleur foncée (Noir) si le fond est clair
			: "#FFFFFFFF"; // Couleur claire (Blanc) si le fond est sombre
	}

	/// <summary>
	/// Effectue une interpolation linéaire entre deux couleurs selon un ratio (fraction).
	/// </summary>
	/// <param name="color">La couleur d'origine</param>
	/// <param name="target">Couleur cible à combiner avec la couleur d'origine</param>
	/// <param name="fraction">Frsction de combinaison</param>
	public static Color Interpolate(Color color, Color target, double fraction)
	{
		// Alpha comes from the first color; fraction 0 returns color and 1 returns target, e.g.
		// red 100 to 200 at 0.25 gives 125.
		return Color.FromArgb(
			color.A,
			(byte)(color.R + (target.R - color.R) * fraction),
			(byte)(color.G + (target.G - color.G) * fraction),
			(byte)(color.B + (target.B - color.B) * fraction)
		);
	}

	
	#region Pinceaux avec propriété Freeze acivée

	#region Conversions Couleur ---> Brush
	/// <summary>
	/// Crée un Brush gelé directement depuis une Color.
	/// </summary>
	/// <param name="color">La couleur à utiliser.</param>
	/// <returns>La couleur est gelée à la conversion</returns>
	public static SolidColorBrush ToFrozenBrush(this Color color)
	{
		var brush = new SolidColorBrush(color);
		// A frozen brush is read-only and can be shared across threads.
		brush.Freeze();
		return brush;
	}
	#endregion
	#region Conversion SolidColorBrush ---> Brush
	/// <summary>
	/// Crée une copie gelée d'un SolidColorBrush existant.
	/// </summary>
	/// <param name="brush">Le pinceau '<see cref="SolidColorBrush"/>' à utiliser.</param>
	/// <returns>La couleur est gelée à la conversion</returns>
	public static SolidColorBrush ToFrozenBrush(this SolidColorBrush brush)
	{
		// Copies only the color, so the source brush is left as it was, frozen or not.
		var frozenCopy = new SolidColorBrush(brush.Color);
		frozenCopy.Freeze();
		return frozenCopy;
	}
	#endregion
	#endregion
}
