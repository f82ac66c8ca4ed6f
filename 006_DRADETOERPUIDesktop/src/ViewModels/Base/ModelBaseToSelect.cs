using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Élément d'une liste à cocher : l'objet et son état de sélection.
  /// </summary>
  public partial class ModelBaseToSelect<T> : ObservableObject
  {
    public T ItemToSelect { get; }

    [ObservableProperty]
    private bool isSelected;

    public ModelBaseToSelect(T itemToSelect, bool isSelected = false)
    {
      ItemToSelect = itemToSelect;
      this.isSelected = isSelected;
    }
  }
}
