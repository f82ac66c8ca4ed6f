using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Messages;
using DRADETO.ERP.UI.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Mapster;
using MapsterMapper;

namespace DRADETO.ERP.UI.Shared.Services;

public partial class ERPAccountStore :
    AccountStoreBase<BAuthenticatedUser>
{
    [ObservableProperty]
    private AppCompanyToList _currentCompany;

    [ObservableProperty]
    private ClientToList _currentClient;

    [ObservableProperty]
    private UI.Shared.Model.ToEdit.BCompanyFacturationSettingsToEdit _facturationSettings;

    [ObservableProperty]
    private List<DepartementConfigurationToList> _departementsConfiguration;

    [ObservableProperty]
    private double? _lastLatitude;

    [ObservableProperty]
    private double? _lastLongitude;

    [ObservableProperty]
    private double? _lastAccuracy;

    [ObservableProperty]
    private DateTime? _lastGeoTime;


    /// <summary>
    /// Null while no company is chosen.
    /// </summary>
    public int? CurrentCompanyId
    {
        get { return CurrentCompany?.Id; }
    }

    public int? CurrentClientId
    {
        get { return CurrentClient?.Id; }
    }

    public ERPAccountStore() : base() { }

    public override void UpdateIdentity(string accessToken, string refreshToken, BAuthenticatedUser user)
    {
        base.UpdateIdentity(accessToken, refreshToken, user);

        // Forcer la notification car CurrentUser est défini dans la classe de base
        OnPropertyChanged(nameof(CurrentUser));
        // The base class sets these values, so the generated notifications never fire; without
        // these calls, bindings would keep showing the previous user.
        OnPropertyChanged(nameof(AccessToken));
        OnPropertyChanged(nameof(IsLoggedIn));
        OnPropertyChanged(nameof(CurrentUserDisplay));
    }

    // ✅ Override Logout to notify UI and clear user state
    public override void Logout()
    {
        base.Logout();
        // La société de la session close n'est pas celle du prochain utilisateur.
        CurrentCompany = null;

        // Notify all UI bindings that user is logged out
        OnPropertyChanged(nameof(CurrentUser));
        // Same reason as in UpdateIdentity: bindings must learn that the base class cleared the
        // session.
        OnPropertyChanged(nameof(AccessToken));
        OnPropertyChanged(nameof(IsLoggedIn));
        OnPropertyChanged(nameof(CurrentUserDisplay));
    }


    /// <summary>
    /// Vérifier si l'utilisateur courant possède un droit d'accès spécifique
    /// </summary>
    public bool HasRequiredPermission(AccessRights? requiredRight)
    {
        // A null or None right means no restriction, so the check passes even when no user is
        // signed in.
        if (requiredRight == null || requiredRight == AccessRights.None)
            return true;

        // With no signed-in user the check fails instead of throwing.
        return CurrentUser?.HasPermission(requiredRight.Value) ?? false;
    }


    /// <summary>
    /// Changer la compagnie courante
    /// </summary>
    public void SwitchCompany(AppCompanyToList company)
    {
        // A null company or the same Id is ignored, so no change notification is raised. A
        // different instance with an equal Id is also ignored.
        if (company == null || CurrentCompany?.Id == company.Id)
            return;

        CurrentCompany = company;

    }


    /// <summary>
    /// Sociétés de l'utilisateur connecté : celles que la connexion donne, sinon celles de la route
    /// du framework (Routes.CurrentUser_CompaniesSearch) ; la première devient la société courante.
    /// </summary>
    public async Task LoadCompaniesAsync(IERPService service)
    {
        if (CurrentUser.AvailableCompanies.Count == 0)
            CurrentUser.AvailableCompanies = (await service.CurrentUser_CompaniesSearchAsync()).Data?.Items ?? [];
        await SwitchCompanyAsync(CurrentUser.AvailableCompanies.FirstOrDefault(), service);
    }

    /// <summary>
    /// Les droits de l'utilisateur dans la société sont lus avant qu'elle devienne la société
    /// courante, donc avant que les écrans ne les consultent.
    /// </summary>
    public async Task SwitchCompanyAsync(AppCompanyToList company, IERPService service)
    {
        if (company != null)
            CurrentUser.AccessRights = await service.Security_GetUserRightsAsync(CurrentUser.Id, company.Id.Value) ?? 0;
        SwitchCompany(company);
    }


    /// <summary>
    /// Runs only when the stored value actually changes. Clearing the company to null sends no
    /// message, so subscribers keep their last company.
    /// </summary>
    partial void OnCurrentCompanyChanged(AppCompanyToList value)
    {
        // Notifier aux sous-systèmes que la compagnie a changé
        if (value != null)
        {
            WeakReferenceMessenger.Default.Send(new CompanyChangedMessage(value));
        }
    }
}
