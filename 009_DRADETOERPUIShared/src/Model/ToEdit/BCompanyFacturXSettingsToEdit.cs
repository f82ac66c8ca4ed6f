/*
 * Holds an editable, bindable copy of a company's Factur-X note texts. Values come in from the
 * shared model through the copying constructor and go back out through ToModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BCompanyFacturXSettingsToEdit : ObservableObject
{
  [ObservableProperty] private int _companyId;
  [ObservableProperty] private string? _noteFraisRecouvrement;
  [ObservableProperty] private string? _noteIndemnite;
  [ObservableProperty] private string? _noteEscompte;

  /// <summary>
  /// Leaves every note null and CompanyId at zero, for a company that has no saved settings yet.
  /// </summary>
  public BCompanyFacturXSettingsToEdit()
  {
  }

  public BCompanyFacturXSettingsToEdit(CompanyFacturXSettingsToEdit item)
  {
    CompanyId = item.CompanyId;
    NoteFraisRecouvrement = item.NoteFraisRecouvrement;
    NoteIndemnite = item.NoteIndemnite;
    NoteEscompte = item.NoteEscompte;
  }

  /// <summary>
  /// Copies the three notes as they are, so a null note stays null in the model.
  /// </summary>
  public CompanyFacturXSettingsToEdit ToModel()
  {
    return new CompanyFacturXSettingsToEdit
    {
      CompanyId = CompanyId,
      NoteFraisRecouvrement = NoteFraisRecouvrement,
      NoteIndemnite = NoteIndemnite,
      NoteEscompte = NoteEscompte
    };
  }
}
