/*
 * Loads KPI figures for the current company from the ERP service and exposes them as observable
 * properties for the dashboard, along with commands that open other views, some with a preset list
 * filter. Initialization first loads the active technicians sorted by name, with the signed-in
 * user preselected, and then runs the full KPI load. That load fetches site, company intervention,
 * per-user intervention and invoicing statistics one after another. Any property change on a
 * technician item feeds a 500 ms debounce that reloads only the per-user figures. Each fetch
 * replaces its property only when the call succeeds with data, so a failed call leaves the
 * previous figures in place.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using static DRADETO.ERP.UI.Desktop.ViewModels.Documents.FactureListViewModel;
using static DRADETO.ERP.UI.Desktop.ViewModels.SitesListViewModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel pour la consultation des KPI et de divers indicateurs
    /// </summary>
    internal partial class DashboardViewModel : ERPViewModelBase
    {
        /// <summary>
        /// Static, so the title and subtitle can be read without an instance; the constructor
        /// copies them into Title and Subtitle.
        /// </summary>
        public static readonly string ViewTitle = "Tableau de bord";
        public static readonly string ViewSubtitle = "Consultation des KPI et autres indicateurs décisionnels";

        private readonly IERPService _erpService;
        private readonly ERPAccountStore _accountStore;
        private readonly IAppLogger<DashboardViewModel> _logger;

        #region Constructors
        public DashboardViewModel(IAppLogger<DashboardViewModel> logger, IDesktopUIService uIService,
            IERPService erpService, ERPAccountStore accountStore) : base(logger, uIService)
        {
            _logger = logger;
            _erpService = erpService;
            _accountStore = accountStore;

            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "MonitorDashboard";
        }
        #endregion

        #region Management ViewModels Parts
        #endregion

        #region Data Properties
        /// <summary>
        /// Informations de l'entreprise actuelle
        /// </summary>
        public string? CompanyName => _accountStore?.CurrentCompany?.CompanyName;

        /// <summary>
        /// info du current user
        /// </summary>
        public string CurrentUserName => _accountStore.CurrentUserDisplay;

        /// <summary>
        /// The generated StatsSites property stays null until a successful fetch assigns it, and
        /// the same holds for the other three statistics properties below.
        /// </summary>
        [ObservableProperty]
        StatSiteToList _statsSites;

        [ObservableProperty]
        StatInterventionCompanyToList _statsInterventionsCompany;

        [ObservableProperty]
        StatInterventionUserToList _statsInterventionsUser;

        [ObservableProperty]
        StatFacturationToList _statsFacturation;

        /// <summary>
        /// Each item in this collection gets a PropertyChanged handler in LoadUsersAsync, and the
        /// selected items supply the user ids for the per-user statistics request.
        /// </summary>
        [ObservableProperty] 
        private ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect = new();
        #endregion


        /// <summary>
        /// Holds the token source of the latest pending debounced reload; each new change cancels
        /// it and replaces it with a new one.
        /// </summary>
        private CancellationTokenSource? _searchCts;
        /// <summary>
        /// Quiet period after the last technician change before the per-user statistics are
        /// reloaded.
        /// </summary>
        private const int SearchDelayMilliseconds = 500;

        #region Events handling

        #endregion
        #region Interface implementations /Override

        /// <summary>
        /// Loads the technician list before the KPIs, so the first per-user request inside
        /// LoadKpisAsync already carries the preselected signed-in user.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Starts from an empty list, so if the user fetch fails the per-user request still
            // runs, with no user ids.
            AllUsersToSelect = new ObservableCollection<ModelBaseToSelect<AppUserToList>>();
            await LoadUsersAsync();
            await LoadKpisAsync();
        }

        protected override void Cleanup()
        {
            //Nothing to cleanup
            base.Cleanup();
        }
        #endregion

        #region Methods
        public void RefreshContent()
        {
            // Goes through the generated command, so the load runs without being awaited and
            // RefreshContent returns before the figures arrive.
            LoadKpisCommand.Execute(null);
        }
        #endregion

        #region IRelayCommand implementations
        [RelayCommand]
        public async Task LoadKpisAsync()
        {
            // The fetches run in sequence inside one try block, so an exception in one of them
            // skips all the fetches after it.
            try
            {
                IsBusy = true;
                Status = "Chargement des indicateurs...";

                // Without a current company nothing is requested; IsBusy is still cleared in the
                // finally block and the properties keep their previous values.
                if (_accountStore.CurrentCompanyId is not null)
                {
                    {
                        //StatSiteToList
                        var apiResult = await _erpService.StatsSitesAsync(new StatsSitesRequest { CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault() }, CancellationToken.None);
                        // A failed result or a null payload is ignored without any status message,
                        // and the previous StatsSites value is kept.
                        if (apiResult.IsSuccess && apiResult.Data is not null)
                        {
                            StatsSites = apiResult.Data;
                        }
                    }


                    {
                        //StatInterventionCompanyToList
                        var apiResult = await _erpService.StatsInterventionsCompanyAsync(new StatsInterventionsCompanyRequest { CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault() }, CancellationToken.None);
                        if (apiResult.IsSuccess && apiResult.Data is not null)
                        {
                            StatsInterventionsCompany = apiResult.Data;
                        }
                    }

                    {
                        //StatInterventionUserToList
                        await LoadInterventionsUserAsync();
                    }

                    {
                        //StatFacturationToList
                        var apiResult = await _erpService.StatsFacturationAsync(new StatsFacturationRequest { CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault() }, CancellationToken.None);
                        // The invoicing statistics are requested only after the nested per-user
                        // load has finished.
                        if (apiResult.IsSuccess && apiResult.Data is not null)
                        {
                            StatsFacturation = apiResult.Data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Previously loaded properties stay as they were, and only the status text reports
                // the failure.
                _logger.Error(ex, "Erreur lors du chargement des KPI du tableau de bord");
                Status = "Erreur de chargement.";
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Called directly by LoadKpisAsync, and through its generated command by the debounced
        /// reload after the selection changes.
        /// </summary>
        [RelayCommand]
        public async Task LoadInterventionsUserAsync()
        {
            //utilisé pour les valeurs par users
            try
            {
                IsBusy = true;
                Status = "Chargement des interventions utilisateur...";

                if (_accountStore.CurrentCompanyId is not null)
                {
                    {
                        //StatInterventionUserToList
                        var apiResult = await _erpService.StatsInterventionsUserAsync(new StatsInterventionsUserRequest {
                            CompanyId = _accountStore.CurrentCompanyId.GetValueOrDefault(),
                            UsersIds = AllUsersToSelect.Where(o=> o.IsSelected == true && o.ItemToSelect is not null).Select(o=>o.ItemToSelect.Id).ToList()
                        }, CancellationToken.None);
                        if (apiResult.IsSuccess && apiResult.Data is not null)
                        {
                            StatsInterventionsUser = apiResult.Data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du chargement des interventions utilisateur");
                Status = "Erreur de chargement.";
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Chargement de la liste des users (techniciens) 
        /// </summary>
        /// <returns></returns>
        private async Task LoadUsersAsync()
        {
            // Only technicians marked active are requested.
            var apiListUsers = await _erpService.ErpUsers_Search(new ErpUsersSearchRequest() { IsActive = true, IsTechnicien = true }, CancellationToken.None);
            // Continues only when a result came back and HandleApiResult accepts it; otherwise the
            // empty collection set in InitializeAsync remains.
            if (apiListUsers is not null && HandleApiResult(apiListUsers))
            {
                // A null payload or a null item list leaves the collection untouched.
                List<AppUserToList>? users = apiListUsers.Data?.Items;
                if (users != null)
                {
                    // Assigns a new collection instead of clearing the old one, so the generated
                    // property raises its change notification for the new list.
                    AllUsersToSelect = new ObservableCollection<ModelBaseToSelect<AppUserToList>>();
                    // Sorting by FullName fixes the display order of the selection list.
                    foreach (var user in users.OrderBy(o => o.FullName))
                    {
                        // The signed-in user starts preselected, so the first KPI load includes
                        // their own figures without a click.
                        var ItemToSelect = new ModelBaseToSelect<AppUserToList>(user, user.Id == _accountStore.CurrentUser?.Id ? true : false);
                        AllUsersToSelect.Add(ItemToSelect);
                        // The handler is attached after the item is built, so the preselection
                        // made in the constructor does not start a debounced reload.
                        ItemToSelect.PropertyChanged += AddedUser_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to any property name, not only the selection flag, so every property change on an
        /// item restarts the debounce.
        /// </summary>
        private void AddedUser_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            TriggerDebouncedInterventionsUserSearch();
        }

        /// <summary>
        /// Declared async void because it is started from an event handler, so every exception is
        /// caught here since none can reach a caller.
        /// </summary>
        protected async void TriggerDebouncedInterventionsUserSearch()
        {
            // Cancels the pending reload; for example, three toggles within 500 ms cancel the
            // first two delays, and only the last change triggers a load.
            _searchCts?.Cancel();
            _searchCts = new CancellationTokenSource();
            var token = _searchCts.Token;

            try
            {
                // A cancellation during the delay throws OperationCanceledException, which ends
                // this call silently.
                await Task.Delay(SearchDelayMilliseconds, token);
                // CanExecute is false while the generated async command is still running (default
                // toolkit behaviour), so a load still running is awaited before the new selection
                // is loaded.
                while (LoadInterventionsUserCommand.ExecutionTask is { IsCompleted: false } running)
                {
                    // Waits for the running per-user load to finish rather than skipping the new
                    // selection.
                    await running;
                    // Stops here if a newer change arrived while the earlier load was running,
                    // leaving the reload to that newer change.
                    token.ThrowIfCancellationRequested();
                }
                // Checked again because another debounced call may have started the command after
                // the wait loop ended.
                if (LoadInterventionsUserCommand.CanExecute(null))
                {
                    await LoadInterventionsUserCommand.ExecuteAsync(null); //après le délais
                }
            }
            catch (OperationCanceledException)
            {
                // pas d'exécution !
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, because nothing awaits this method.
                Log.Error(ex, "Erreur lors de la recherche dégroupée");
            }
        }

        [RelayCommand]
        private void NavigateToSites()
        {
            // Plain navigation with no filter; the three methods that follow do the same for their
            // own views.
            UI.NavigateTo<SitesViewModel>();
        }

        [RelayCommand]
        private void NavigateToInterventions()
        {
            UI.NavigateTo<InterventionsViewModel>();
        }

        [RelayCommand]
        private void NavigateToDevis()
        {
            UI.NavigateTo<DevisViewModel>();
        }

        [RelayCommand]
        private void NavigateToFactures()
        {
            UI.NavigateTo<FacturationViewModel>();
        }

        [RelayCommand]
        private void NavigateToFacturesWithFilterRetard()
        {
            // The filter can only be applied once navigation has made FacturationViewModel the
            // current view model.
            UI.NavigateTo<FacturationViewModel>();

            // If navigation did not leave a FacturationViewModel as the current view model, the
            // filter is skipped without any message.
            if (this.UI.CurrentViewModel is FacturationViewModel v)
            {
                v.SetFacturesListFilters(FacturesListFiltersToSelect.Retard);
            }
        }

        [RelayCommand]
        private void NavigateToFacturesWithFilterARelancer()
        {
            UI.NavigateTo<FacturationViewModel>();

            if (this.UI.CurrentViewModel is FacturationViewModel v)
            {
                // Same pattern as above, with the filter for invoices to follow up.
                v.SetFacturesListFilters(FacturesListFiltersToSelect.ARelancer);
            }
        }

        [RelayCommand]
        private void NavigateToSitesWithFilterCECloche()
        {
            UI.NavigateTo<SitesViewModel>();

            // The type check makes sure the filter is applied to the sites view just opened;
            // otherwise nothing happens.
            if (this.UI.CurrentViewModel is SitesViewModel v)
            {
                v.SetSitesListFilters(SitesListFiltersToSelect.AlerteCECloche);
            }
        }

        [RelayCommand]
        private void NavigateToSitesWithFilterCEParatonnerres()
        {
            UI.NavigateTo<SitesViewModel>();

            if (this.UI.CurrentViewModel is SitesViewModel v)
            {
                // Same pattern, with the alert filter for lightning-rod inspections.
                v.SetSitesListFilters(SitesListFiltersToSelect.AlerteCEParatonnerres);
            }
        }

        [RelayCommand]
        private void NavigateToSitesWithFilterInterventionCloche()
        {
            UI.NavigateTo<SitesViewModel>();

            if (this.UI.CurrentViewModel is SitesViewModel v)
            {
                // Same pattern, with the alert filter for bell interventions.
                v.SetSitesListFilters(SitesListFiltersToSelect.AlerteInterventionCloche);
            }
        }

        [RelayCommand]
        private void NavigateToSitesWithFilterInterventionParatonnerre()
        {
            UI.NavigateTo<SitesViewModel>();

            if (this.UI.CurrentViewModel is SitesViewModel v)
            {
                // Same pattern, with the alert filter for lightning-rod interventions.
                v.SetSitesListFilters(SitesListFiltersToSelect.AlerteInterventionParatonnerre);
            }
        }
        #endregion
    }
}
