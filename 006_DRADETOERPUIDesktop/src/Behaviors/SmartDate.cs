/*
 * Lets a DatePicker accept short digit-only entries as dates. Enabling adds Loaded and Unloaded
 * handlers; on Loaded the template's PART_TextBox is found and watched for Enter and for losing
 * keyboard focus. Either event runs ApplySmartDate, which parses the text, sets SelectedDate and
 * rewrites the text in short date form. Unloaded, or turning the property off, detaches the text
 * box handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

namespace DRADETO.ERP.UI.Desktop.Behaviors
{
    public static class SmartDate
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SmartDate),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// The text box is only reached on Loaded, when the template part can be found, so enabling
        /// on a picker that is already loaded takes effect the next time it is loaded.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not System.Windows.Controls.DatePicker datePicker) return;

            if ((bool)e.NewValue)
            {
                datePicker.Loaded += OnDatePickerLoaded;
                datePicker.Unloaded += OnDatePickerUnloaded;
            }
            else
            {
                datePicker.Loaded -= OnDatePickerLoaded;
                datePicker.Unloaded -= OnDatePickerUnloaded;
                // Turning the property off also detaches from the text box at once instead of
                // waiting for Unloaded.
                Unhook(datePicker);
            }
        }

        private static void OnDatePickerLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.DatePicker datePicker) return;

            // FindName looks the part up in the applied template with the picker as templated
            // parent; a null Template or a missing part leaves the picker without hooks.
            if (datePicker.Template?.FindName("PART_TextBox", datePicker) is System.Windows.Controls.Primitives.DatePickerTextBox textBox)
            {
                textBox.PreviewLostKeyboardFocus += OnTextBoxPreviewLostKeyboardFocus;
                textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
            }
        }

        private static void OnDatePickerUnloaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.DatePicker datePicker)
            {
                Unhook(datePicker);
            }
        }

        private static void Unhook(System.Windows.Controls.DatePicker datePicker)
        {
            if (datePicker.Template?.FindName("PART_TextBox", datePicker) is System.Windows.Controls.Primitives.DatePickerTextBox textBox)
            {
                textBox.PreviewLostKeyboardFocus -= OnTextBoxPreviewLostKeyboardFocus;
                textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
            }
        }

        private static void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled and the event is not marked handled, so the DatePicker's own
            // key processing still runs after the text has been rewritten.
            if (e.Key == Key.Enter && sender is System.Windows.Controls.Primitives.DatePickerTextBox textBox)
            {
                ApplySmartDate(textBox);
            }
        }

        private static void OnTextBoxPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.DatePickerTextBox textBox)
            {
                ApplySmartDate(textBox);
            }
        }

        /// <summary>
        /// Empty or whitespace text is left alone, so clearing the box is not overwritten, and text
        /// that does not parse is also left unchanged for the DatePicker to handle.
        /// </summary>
        private static void ApplySmartDate(System.Windows.Controls.Primitives.DatePickerTextBox textBox)
        {
            var datePicker = FindVisualParent<System.Windows.Controls.DatePicker>(textBox);
            if (datePicker == null) return;

            if (string.IsNullOrWhiteSpace(textBox.Text)) return;

            if (TryParseSmartDate(textBox.Text, out DateTime parsedDate))
            {
                // Set the selected date. Under MVVM, this triggers the SelectedDate binding.
                // Since this behavior must work for standard date pickers bound to VM, we can try to update SelectedDate
                datePicker.SelectedDate = parsedDate;
                
                // If it's not one-way/two-way bound properly, sometimes setting Text manually is the fallback
                // but updating SelectedDate automatically triggers binding and updates the Text anyway.
                textBox.Text = parsedDate.ToShortDateString();
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or null on reaching the root.
        /// </summary>
        private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject? parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;
            if (parentObject is T parent) return parent;
            return FindVisualParent<T>(parentObject);
        }

        private static bool TryParseSmartDate(string input, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(input)) return false;

            // Only the digits are kept, read day first; their count picks the layout, e.g. "05/03"
            // becomes "0503", read as day 05, month 03 of the current year.
            var cleaned = new string(input.Where(char.IsDigit).ToArray());
            var now = DateTime.Today;

            try
            {
                switch (cleaned.Length)
                {
                    // One or two digits give a day in the current month and year, e.g. "7" is the
                    // 7th; "53" builds day 53, which throws and ends as false.
                    case 1:
                    case 2:
                        result = new DateTime(now.Year, now.Month, int.Parse(cleaned));
                        return true;
                    case 4:
                        result = new DateTime(now.Year, int.Parse(cleaned.Substring(2, 2)), int.Parse(cleaned.Substring(0, 2)));
                        return true;
                    case 6:
                        // Two-digit years are always put in the 2000s: "050399" becomes 5 March
                        // 2099.
                        result = new DateTime(2000 + int.Parse(cleaned.Substring(4, 2)), int.Parse(cleaned.Substring(2, 2)), int.Parse(cleaned.Substring(0, 2)));
                        return true;
                    case 8:
                        result = new DateTime(int.Parse(cleaned.Substring(4, 4)), int.Parse(cleaned.Substring(2, 2)), int.Parse(cleaned.Substring(0, 2)));
                        return true;
                    // Digit counts 0, 3, 5, 7 or more than 8 fall back to DateTime.TryParse on the
                    // untouched input, which uses the current culture.
                    default:
                        return DateTime.TryParse(input, out result);
                }
            }
            catch
            {
                // Out-of-range parts such as day 32 or month 13 make the DateTime constructor
                // throw, and that case ends here as false.
                return false;
            }
        }
    }
}
