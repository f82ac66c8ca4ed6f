using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Entrée du menu principal : un écran de premier niveau et la commande qui l'ouvre.
  /// </summary>
  public record MainMenuEntry(string Title, string Subtitle, Geometry? Icon, IRelayCommand OpenCommand);

  /// <summary>
  /// Coquille de l'application : la connexion d'abord, puis les écrans de premier niveau,
  /// affichés dans la fenêtre via <see cref="ErpUIService.CurrentViewModel"/>.
  /// </summary>
  public partial class MainViewModel : ERPViewModelBase, IRecipient<AuthenticationChangedMessage<BAuthenticatedUser>>
  {
    public LoginViewModelBase<BAuthenticatedUser> Login { get; }

    public IReadOnlyList<MainMenuEntry> MenuEntries { get; }

    [ObservableProperty]
    private bool isLoggedIn;

    /// <summary>
    /// Sociétés de l'utilisateur connecté, au choix dans la coquille.
    /// </summary>
    [ObservableProperty]
    private List<AppCompanyToList> companies = [];

    [ObservableProperty]
    private AppCompanyToList selectedCompany;

    private readonly ERPAccountStore _accountStore;
    private readonly IERPService _erpService;
    private readonly ISecurityService<BAuthenticatedUser> _securityService;

    public MainViewModel(IAppLogger<MainViewModel> logger, ErpUIService uiService, LoginViewModelBase<BAuthenticatedUser> login, ERPAccountStore accountStore,
        IERPService erpService, ISecurityService<BAuthenticatedUser> securityService)
        : base(logger, uiService)
    {
      Login = login;
      _accountStore = accountStore;
      _erpService = erpService;
      _securityService = securityService;
      Title = App.AppName;
      Subtitle = App.AppVersion;
      MenuEntries =
      [
        Entry<DashboardViewModel>(DashboardViewModel.ViewTitle, DashboardViewModel.ViewSubtitle, "MonitorDashboard".GetGeometry()),
        Entry<SitesViewModel>(SitesViewModel.ViewTitle, SitesViewModel.ViewSubtitle, SitesViewModel.ViewGeometry),
        Entry<InterventionsViewModel>(InterventionsViewModel.ViewTitle, InterventionsViewModel.ViewSubtitle, InterventionsViewModel.ViewGeometry),
        Entry<DevisViewModel>(DevisViewModel.ViewTitle, DevisViewModel.ViewSubtitle, DevisViewModel.ViewGeometry),
        Entry<FacturationViewModel>(FacturationViewModel.ViewTitle, FacturationViewModel.ViewSubtitle, FacturationViewModel.ViewGeometry),
        Entry<ArticlesStocksViewModel>(ArticlesStocksViewModel.ViewTitle, ArticlesStocksViewModel.ViewSubtitle, ArticlesStocksViewModel.ViewGeometry),
        Entry<CompaniesViewModel>(CompaniesViewModel.ViewTitle, CompaniesViewModel.ViewSubtitle, CompaniesViewModel.ViewGeometry),
        Entry<UsersViewModel>("Utilisateurs", "Liste des utilisateurs", ErpIcons.Users.GetGeometry()),
        Entry<UserGroupsViewModel>(UserGroupsViewModel.ViewTitle, UserGroupsViewModel.ViewSubtitle, ErpIcons.UserGroups.GetGeometry()),
        Entry<VatListViewModel>(VatListViewModel.ViewTitle, VatListViewModel.ViewSubtitle, "TicketPercentOutline".GetGeometry()),
        Entry<UpdateViewModel>(UpdateViewModel.ViewTitle, UpdateViewModel.ViewSubtitle, UpdateViewModel.ViewGeometry),
        Entry<SettingsViewModel>(SettingsViewModel.ViewTitle, SettingsViewModel.ViewSubtitle, SettingsViewModel.ViewGeometry),
        Entry<AboutViewModel>(AboutViewModel.ViewTitle, AboutViewModel.ViewSubtitle, AboutViewModel.ViewGeometry),
        new("Déconnexion", "Fermer la session", ErpIcons.Logout.GetGeometry(), LogoutCommand),
      ];
    }

    private MainMenuEntry Entry<TViewModel>(string title, string subtitle, Geometry? icon) where TViewModel : ViewModelBase
        => new(title, subtitle, icon, new RelayCommand(() => UI.NavigateTo<TViewModel>(), () => IsLoggedIn));

    /// <summary>
    /// Affiche l'écran de connexion ; les écrans s'ouvrent une fois l'utilisateur connecté.
    /// </summary>
    protected override async Task InitializeAsync()
    {
      await base.InitializeAsync();
      UI.NavigateTo(Login);
    }

    public void Receive(AuthenticationChangedMessage<BAuthenticatedUser> message)
    {
      // Tant que le mot de passe provisoire n'est pas changé, la coquille reste sur la connexion
      // (LoginViewModel passe en mode changement de mot de passe).
      IsLoggedIn = message.IsLoggedIn && message.User?.MustChangePassword != true;
      foreach (var entry in MenuEntries)
        entry.OpenCommand.NotifyCanExecuteChanged();

      if (IsLoggedIn)
        OpenSessionCommand.Execute(null);
      else
        UI.NavigateTo(Login);
    }

    /// <summary>
    /// Sociétés de l'utilisateur, la première courante avec ses droits, puis le premier écran.
    /// </summary>
    [RelayCommand]
    private async Task OpenSessionAsync()
    {
      await _accountStore.LoadCompaniesAsync(_erpService);
      Companies = _accountStore.CurrentUser.AvailableCompanies;
      SelectedCompany = _accountStore.CurrentCompany;
      MenuEntries[0].OpenCommand.Execute(null);
    }

    partial void OnSelectedCompanyChanged(AppCompanyToList value) => SwitchCompanyCommand.Execute(value);

    /// <summary>
    /// La société choisie devient courante avec les droits de l'utilisateur dans celle-ci ; les
    /// écrans, qui les lisent à leur ouverture, repartent du premier.
    /// </summary>
    [RelayCommand]
    private async Task SwitchCompanyAsync(AppCompanyToList company)
    {
      if (company == null || company.Id == _accountStore.CurrentCompanyId)
        return;
      await _accountStore.SwitchCompanyAsync(company, _erpService);
      MenuEntries[0].OpenCommand.Execute(null);
    }

    /// <summary>
    /// Révoque la session ; le retour à la connexion suit le message de déconnexion (Receive).
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsLoggedIn))]
    private Task LogoutAsync() => _securityService.LogoutAsync();
  }
}
