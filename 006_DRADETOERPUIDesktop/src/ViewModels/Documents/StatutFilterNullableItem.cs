/*
 * A selectable filter entry pairing an optional enum value with its label. The value may be null,
 * and ToString returns the label so that lists display it.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
  public partial class StatutFilterNullableItem<TEnum>
      : ObservableObject where TEnum : struct
  {
    [ObservableProperty]
    private bool isSelected;

    public StatutFilterNullableItem(TEnum? value, string label)
    {
      Value = value;
      Label = label;
    }

    public TEnum? Value { get; set; }
    public string Label { get; init; } = string.Empty;

    public override string ToString() => Label;
  }
}
