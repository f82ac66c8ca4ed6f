/*
 * Turns an EtatChoix value into true when it equals the member named by the string converter
 * parameter, and turns true back into that member; a missing parameter, a non-EtatChoix value or
 * false gives false or DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.UI.Desktop.Converters
{
    /// <summary>
    /// Convertidor de EtatChoix a Boolean y viceversa.
    /// </summary>
    public class EtaChoixToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not null && value is Enums.EtatChoix)
            {
                if (parameter is not null && parameter is string)
                {
                    string enumValue = (string)parameter;
                    // Enum.Parse reads the parameter using the value's own enum type, and a name
                    // that matches no member throws instead of returning false.
                    return Enum.Parse(value.GetType(), enumValue).Equals(value);
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not null && value is bool)
            {
                if ((bool)value)
                {
                    if (parameter is not null && parameter is string)
                    {
                        string enumValue = (string)parameter;

                        // Only a nullable EtatChoix target receives the parsed member; a
                        // non-nullable target falls through to UnsetValue.
                        if (targetType == typeof(Nullable<Enums.EtatChoix>))
                        {
                            return (Enums.EtatChoix)Enum.Parse(typeof(Enums.EtatChoix), enumValue);
                        }
                    }
                    else
                    {
                        return DependencyProperty.UnsetValue;
                    }
                }
            }
            // UnsetValue tells the binding to leave the source as it is, so false never writes a
            // value.
            return DependencyProperty.UnsetValue;
        }
    }
}
