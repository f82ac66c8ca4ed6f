/*
 * Turns a base64 string into a frozen BitmapImage, accepting an optional data-URI header that ends
 * in a comma; null, empty, non-string or undecodable input yields null, and converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DRADETO.ERP.UI.Desktop.Converters
{
    /// <summary>
    /// Convertidor de Base64 a BitmapImage para WPF.
    /// </summary>
    public class Base64ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string base64String && !string.IsNullOrEmpty(base64String))
            {
                try
                {
                    // Eliminar prefijo si existe (data:image/png;base64,)
                    if (base64String.Contains(","))
                    {
                        // Keeps only the text after the first comma, so
                        // "data:image/png;base64,<data>" becomes "<data>".
                        base64String = base64String.Substring(base64String.IndexOf(",") + 1);
                    }

                    byte[] binaryData = System.Convert.FromBase64String(base64String);
                    using (MemoryStream ms = new MemoryStream(binaryData))
                    {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad decodes all pixels during EndInit, so the bitmap stays usable
                        // after the using block disposes the stream.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = ms;
                        bitmap.EndInit();
                        // A frozen bitmap is read-only and can be used from threads other than the
                        // one that created it.
                        bitmap.Freeze();
                        return bitmap;
                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
