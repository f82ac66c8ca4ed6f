using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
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

    private readonly ERPAccountStore _accountStore;

    public MainViewModel(IAppLogger<MainViewModel> logger, ErpUIService uiService, LoginViewModelBase<BAuthenticatedUser> login, ERPAccountStore accountStore)
        : base(logger, uiService)
    {
      Login = login;
      _accountStore = accountStore;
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
      IsLoggedIn = message.IsLoggedIn;
      foreach (var entry in MenuEntries)
        entry.OpenCommand.NotifyCanExecuteChanged();

      if (IsLoggedIn)
      {
        // La société courante est la première de celles que le serveur donne à l'utilisateur.
        _accountStore.SwitchCompany(message.User?.AvailableCompanies.FirstOrDefault());
        MenuEntries[0].OpenCommand.Execute(null);
      }
      else
        UI.NavigateTo(Login);
    }
  }
}
