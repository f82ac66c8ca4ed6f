/*
 * Adds company-specific flags, a nullable order and an active flag to an editable app file. It
 * also derives whether the file can be merged from its extension. All the fields become bindable
 * properties that raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DRADETO.ERP.Shared;


using Microsoft.Extensions.DependencyInjection;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BCompanyAppFileToEdit : BERPAppFileToEdit
{

  public override void OnMyExtensionChanged(string value)
  {
    base.OnMyExtensionChanged(value);
    // IsMergedPossible has no backing field, so bound views only refresh it when this notification
    // is raised after the base handler runs.
    OnPropertyChanged(nameof(IsMergedPossible));
  }

  public bool IsMergedPossible
  {
    get
    {
      // ToLower makes the check case-insensitive: ".PDF" gives true, while a null Extension or
      // ".docx" gives false.
      if (Extension != null && Extension.ToLower() == ".pdf")
        return true;
      return false;
    }
  }

  [ObservableProperty]
  private int? _companyId;
  [ObservableProperty]
  private bool _isDefaultDevis;
  [ObservableProperty]
  private bool _isDefaultFacture;
  [ObservableProperty]
  private bool _isDefaultAvoir;
  [ObservableProperty] private bool _isMerged;
  [ObservableProperty] private int? _ordre;
  [ObservableProperty] private bool _isActive;
}
