/*
 * Holds bindable default day counts for invoice due dates and quote validity. They are loaded from
 * the shared model by the copying constructor and returned as a new model by ToModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Bindable wrapper sur CompanyFacturationSettingsToEdit.
/// </summary>
public partial class BCompanyFacturationSettingsToEdit : ObservableObject
{
  [ObservableProperty] private int _companyId;
  /// <summary>
  /// Null means no default day count is set. The toolkit still generates FactureEcheanceDefautJours
  /// from this field even though it has no underscore.
  /// </summary>
  [ObservableProperty] private int? factureEcheanceDefautJours;
  [ObservableProperty] private int? devisValiditeDefautJours;

  public BCompanyFacturationSettingsToEdit()
  {
  }

  public BCompanyFacturationSettingsToEdit(CompanyFacturationSettingsToEdit item)
  {
    CompanyId = item.CompanyId;
    FactureEcheanceDefautJours = item.FactureEcheanceDefautJours;
    DevisValiditeDefautJours = item.DevisValiditeDefautJours;
  }

  /// <summary>
  /// Both nullable counts are passed through unchanged, with no range check.
  /// </summary>
  public CompanyFacturationSettingsToEdit ToModel()
  {
    return new CompanyFacturationSettingsToEdit
    {
      CompanyId = CompanyId,
      FactureEcheanceDefautJours = FactureEcheanceDefautJours,
      DevisValiditeDefautJours = DevisValiditeDefautJours
    };
  }
}
