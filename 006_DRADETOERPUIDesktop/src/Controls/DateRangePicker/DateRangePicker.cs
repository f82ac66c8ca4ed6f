/*
 * Builds a horizontal control made of a kind combo box and two date pickers, each bound two-way to
 * the control's own Kind, StartDate and EndDate properties. Changing Kind to a week, month or year
 * runs OnKindChanged, which writes both dates for the period containing today. Custom leaves the
 * dates as they are, and dates edited afterwards stay until Kind changes again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker
{
  /// <summary>
  /// Type de période proposée par le <see cref="DateRangePicker"/>.
  /// </summary>
  public enum DateRangeKind
  {
    Custom,
    CurrentWeek,
    CurrentMonth,
    CurrentYear
  }

  /// <summary>
  /// Choix d'une période : un type de période et deux dates. Choisir une semaine, un mois ou une année
  /// place les dates sur la période courante de ce type ; les dates restent modifiables ensuite.
  /// </summary>
  public class DateRangePicker : StackPanel
  {
    /// <summary>
    /// Both dates default to today and bind two-way by default, so a binding set on the control
    /// writes picked dates back to its source.
    /// </summary>
    public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register(
        nameof(StartDate), typeof(DateTime), typeof(DateRangePicker),
        new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register(
        nameof(EndDate), typeof(DateTime), typeof(DateRangePicker),
        new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(DateRangeKind), typeof(DateRangePicker),
        new FrameworkPropertyMetadata(DateRangeKind.Custom, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnKindChanged));

    public DateTime StartDate
    {
      get => (DateTime)GetValue(StartDateProperty);
      set => SetValue(StartDateProperty, value);
    }

    public DateTime EndDate
    {
      get => (DateTime)GetValue(EndDateProperty);
      set => SetValue(EndDateProperty, value);
    }

    public DateRangeKind Kind
    {
      get => (DateRangeKind)GetValue(KindProperty);
      set => SetValue(KindProperty, value);
    }

    public DateRangePicker()
    {
      Orientation = Orientation.Horizontal;

      // The combo lists every DateRangeKind value. Selecting one sets Kind through the two-way
      // binding, which in turn triggers OnKindChanged.
      var kinds = new ComboBox { ItemsSource = Enum.GetValues<DateRangeKind>(), MinWidth = 110 };
      kinds.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(Kind)) { Source = this, Mode = BindingMode.TwoWay });
      var start = new DatePicker { Margin = new Thickness(4, 0, 0, 0) };
      start.SetBinding(DatePicker.SelectedDateProperty, new Binding(nameof(StartDate)) { Source = this, Mode = BindingMode.TwoWay });
      var end = new DatePicker { Margin = new Thickness(4, 0, 0, 0) };
      end.SetBinding(DatePicker.SelectedDateProperty, new Binding(nameof(EndDate)) { Source = this, Mode = BindingMode.TwoWay });

      Children.Add(kinds);
      Children.Add(start);
      Children.Add(end);
    }

    /// <summary>
    /// This runs only when Kind actually changes value, so picking the kind that is already
    /// selected does not move the dates back to the current period.
    /// </summary>
    private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var picker = (DateRangePicker)d;
      var today = DateTime.Today;
      switch ((DateRangeKind)e.NewValue)
      {
        case DateRangeKind.CurrentWeek:
          // La semaine commence le lundi.
          var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
          picker.StartDate = monday;
          picker.EndDate = monday.AddDays(6);
          break;
        case DateRangeKind.CurrentMonth:
          picker.StartDate = new DateTime(today.Year, today.Month, 1);
          // Reads the StartDate set just above. The first day of the next month minus one day is
          // the last day of this month, so February ends on the 28th or 29th.
          picker.EndDate = picker.StartDate.AddMonths(1).AddDays(-1);
          break;
        case DateRangeKind.CurrentYear:
          picker.StartDate = new DateTime(today.Year, 1, 1);
          picker.EndDate = new DateTime(today.Year, 12, 31);
          break;
      }
    }
  }
}
