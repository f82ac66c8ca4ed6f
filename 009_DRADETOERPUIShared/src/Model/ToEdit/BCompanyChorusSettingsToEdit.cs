/*
 * Holds an editable, bindable copy of a company's Chorus connection settings. The copying
 * constructor loads each value from the shared model, the user edits the observable properties,
 * and ToModel builds a new model from the current values.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BCompanyChorusSettingsToEdit : ObservableObject
{
  [ObservableProperty] private int _companyId;
  [ObservableProperty] private string? _clientId;
  [ObservableProperty] private string? _clientSecret;
  [ObservableProperty] private string? _techAccountLogin;
  [ObservableProperty] private string? _techAccountPassword;
  /// <summary>
  /// A form made with the parameterless constructor points at the sandbox until this is changed.
  /// </summary>
  [ObservableProperty] private bool _isSandbox = true;

  public BCompanyChorusSettingsToEdit()
  {
  }

  /// <summary>
  /// Assigning through the generated properties raises a change notification for each copied value.
  /// </summary>
  public BCompanyChorusSettingsToEdit(CompanyChorusSettingsToEdit item)
  {
    CompanyId = item.CompanyId;
    ClientId = item.ClientId;
    ClientSecret = item.ClientSecret;
    TechAccountLogin = item.TechAccountLogin;
    TechAccountPassword = item.TechAccountPassword;
    IsSandbox = item.IsSandbox;
  }

  /// <summary>
  /// Each call returns a new instance, so later edits to this object don't reach a model already
  /// returned.
  /// </summary>
  public CompanyChorusSettingsToEdit ToModel()
  {
    return new CompanyChorusSettingsToEdit
    {
      CompanyId = CompanyId,
      ClientId = ClientId,
      ClientSecret = ClientSecret,
      TechAccountLogin = TechAccountLogin,
      TechAccountPassword = TechAccountPassword,
      IsSandbox = IsSandbox
    };
  }
}
