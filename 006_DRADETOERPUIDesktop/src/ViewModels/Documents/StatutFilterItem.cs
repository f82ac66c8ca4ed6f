/*
 * Selectable filter entry that pairs an enum status value with its display label. IsSelected
 * raises change notifications for binding, and ToString returns the label.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

public partial class StatutFilterItem<TEnum> : ObservableObject where TEnum : struct
{
    public StatutFilterItem(TEnum value, string label)
    {
        Value = value;
        Label = label;
    }

    public TEnum Value { get; set; }
    public string Label { get; init; }

    [ObservableProperty]
    private bool isSelected;

    public override string ToString() => Label;
}
