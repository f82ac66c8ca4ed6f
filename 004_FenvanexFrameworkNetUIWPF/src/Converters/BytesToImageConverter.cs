/*
 * Turns a bound byte[] into a frozen BitmapImage. Null, empty or undecodable data yields null, and
 * the reverse direction throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Fenvanex.Framework.Net.UI.WPF.Converters;
public class BytesToImageConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is not byte[] bytes || bytes.Length == 0)
			return null;

		try
		{
			using var ms = new MemoryStream(bytes);
			var image = new BitmapImage();
			image.BeginInit();
			// OnLoad decodes the whole stream during EndInit, so the image stays valid after the
			// using disposes the MemoryStream.
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = ms;
			image.EndInit();
			if (image.CanFreeze) image.Freeze();

			return image;
		}
		catch
		{
			return null;
		}
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException("La conversion inverse se gère via File.ReadAllBytes dans le ViewModel.");
	}
}
