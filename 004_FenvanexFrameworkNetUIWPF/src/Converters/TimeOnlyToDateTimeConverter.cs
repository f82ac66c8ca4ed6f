using System;
using System.Globalization;
using System.Windows.Data;

namespace Fenvanex.Framework.Net.UI.WPF.Converters;
/// <summary>
/// Conversion TimeOnly <-> DateTime
///   DateTime -> TimeOnly : seule l’heure est prise en compte
///   TimeOnly -> DateTime : la date est fixée à aujourd’hui
///   Permet de conserver l’affichage et le binding même si la date n’est pas importante
/// </summary>
public class TimeOnlyToDateTimeConverter : IValueConverter
{
	// ViewModel -> UI : TimeOnly -> DateTime
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The date part is the day of conversion, so only the time survives a round trip. A value
		// converted after midnight carries the new date.
		if (value is TimeOnly timeOnly)
			return DateTime.Today.Add(timeOnly.ToTimeSpan());
		return null;
	}

	// UI -> ViewModel : DateTime -> TimeOnly
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The date is discarded. For example, 14:30:15 on any day gives TimeOnly 14:30:15.
		if (value is DateTime dateTime)
			return TimeOnly.FromDateTime(dateTime);
		return null;
	}
}
