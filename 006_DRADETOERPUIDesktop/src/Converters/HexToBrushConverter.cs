using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.Converters
{
    /// <summary>
    /// Convierte un String Hexadecimal (#RRGGBB) a un Brush de WPF de manera ultra-rápida con cache.
    /// Se activa dinámicamente desde el entorno gráfico sin depender del System.Drawing.Color nativo.
    /// Permite usar un <see cref="Brush"/> como parámetro <c>DefaultBrush</c> para mostrar colores
    /// del tema (p.ej. PrimaryBrush) cuando no hay color de usuario.
    /// </summary>
    public class HexToBrushConverter : IValueConverter
    {
        private static readonly BrushConverter _brushConverter = new();
        /// <summary>
        /// The static cache is shared by every instance and keyed without regard to case, so
        /// "#ff0000" and "#FF0000" map to one brush.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Brush> _cache = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Brush por omisión cuando el valor hex está vacío o es inválido.
        /// Si se asigna en el XAML puede ser un <see cref="DynamicResourceExtension"/>
        /// para vincularse al tema activo.
        /// </summary>
        public Brush DefaultBrush { get; set; } = Brushes.Black;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Brush passed as ConverterParameter takes precedence over DefaultBrush.
            var fallback = (parameter as Brush) ?? DefaultBrush;

            if (value is string hexString && !string.IsNullOrWhiteSpace(hexString))
            {
                // Cache: si ya se convirtió este hex antes, retornar el brush cacheado
                if (_cache.TryGetValue(hexString, out Brush? cached))
                {
                    // Cached brushes are frozen whenever possible, so sharing them between
                    // bindings and threads is fine.
                    return cached;
                }

                try
                {
                    // BrushConverter also accepts named colours and #AARRGGBB strings, not just
                    // #RRGGBB.
                    if (_brushConverter.ConvertFromString(hexString) is Brush parsedBrush)
                    {
                        // Congelar para máximo rendimiento y almacenar en cache
                        if (parsedBrush.CanFreeze)
                            parsedBrush.Freeze();

                        // Only successful parses are cached, so an invalid string is parsed again
                        // on every call and falls back each time.
                        _cache[hexString] = parsedBrush;
                        return parsedBrush;
                    }
                }
                catch
                {
                    // Silently fallback on parse error
                }
            }

            // Blank, unparsable and non-string values all end up here.
            return fallback;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
