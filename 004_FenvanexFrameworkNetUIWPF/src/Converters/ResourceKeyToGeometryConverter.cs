/*
 * One-way converter from a resource key string to a Geometry looked up through GetGeometry; any
 * non-string value gives Geometry.Empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Fenvanex.Framework.Net.UI.WPF.Extensions;

namespace Fenvanex.Framework.Net.UI.WPF.Converters;
/// <summary>
/// Find a Resource Key (string) in Application Resources
/// </summary>
public class ResourceKeyToGeometryConverter : IValueConverter
{
	public bool FreezeIfPosible { get; set; } = false;

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is string resourceKey)
		{
			// GetGeometry returns Geometry.Empty for a missing or non-Geometry resource, freezes a
			// result that can be frozen and clones one that cannot.
			return resourceKey.GetGeometry(FreezeIfPosible);
		}
		return Geometry.Empty;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
