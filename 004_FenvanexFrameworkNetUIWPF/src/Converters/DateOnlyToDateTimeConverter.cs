using System;
using System.Globalization;
using System.Windows.Data;

namespace Fenvanex.Framework.Net.UI.WPF.Converters;
/// <summary>
/// Conversion DateOnly <-> DateTime
///   DateTime -> DateOnly : seule la date est prise en compte
///   DateOnly -> DateTime : heure mise à minuit (00:00)
///   Permet de conserver l’affichage et l’édition de seulement la date
/// </summary>
public class DateOnlyToDateTimeConverter : IValueConverter
{
	/// <summary>
	/// The DateTime is at midnight of that date with an unspecified Kind. Any other value gives
	/// null.
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is DateOnly dateOnly)
			return dateOnly.ToDateTime(TimeOnly.MinValue); // DateTime sans heure
		return null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The time is dropped, so 14:30 on a given day becomes just that day.
		if (value is DateTime dateTime)
			return DateOnly.FromDateTime(dateTime);
		return null;
	}
}
