/*
 * One-way converter that compares the bound value and ConverterParameter by their strings,
 * ignoring case.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Fenvanex.Framework.Net.UI.WPF.Converters;
/// <summary>
/// Visibility : Visible if Field == EnumVal; Collapsed otherwise (reversed when IsInverted)
/// </summary>
public class Enum2VisibilityConverter : IValueConverter
{
	public bool IsInverted { get; set; }
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null || parameter == null)
			return Visibility.Collapsed;

		// Example: value Status.Active with parameter "active" matches and gives Visible, or
		// Collapsed when IsInverted is set; a null value or parameter gives Collapsed either way.
		var match = (value.ToString() ?? string.Empty).Equals(parameter.ToString() ?? string.Empty, StringComparison.OrdinalIgnoreCase);

		return (IsInverted ? !match : match) ? Visibility.Visible : Visibility.Collapsed;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
