/*
 * Drives the intervention planning screen. It loads the planned interventions and day observations
 * for the weeks covering the saved date range and groups them into week view models. It also loads
 * a separate basket of unplanned interventions or sites, which the user can open, plan or narrow
 * through a map selection. Every filter and basket option reads and writes CurrentSettings, and
 * SaveSettings persists that object, including the technicians ticked in AllUsersToSelect.
 * Changing the date range reloads from the service, while search and weekend toggles only rebuild
 * the weeks from the cached list in _allPlannedInterventions. Intervention and site editor windows
 * broadcast an EntityChangedMessage when they close.
 */
using Fenvanex.Framework.Net.Core.Model.DTO;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.Core.Logging;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Mapster;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using DRADETO.ERP.UI.Desktop.Views;
using System.Collections.ObjectModel;
using GongSolutions.Wpf.DragDrop;
using System.Linq;
using Fenvanex.Framework.Net.UI.Core.Services;
using DRADETO.ERP.Shared;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.UI.Desktop.Services;
using Fenvanex.Framework.Net.UI.WPF.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class InterventionPlanningViewModel : ERPViewModelBase<InterventionPlanningViewSettings>, IDropTarget, IDragSource
    {
        #region Services et constructeur
        /// <summary>
        /// Service client for every search and edit call made here. Each result is checked through
        /// HandleApiResult or IsSuccess before its data is used.
        /// </summary>
        private readonly IERPService _service;
        private readonly ERPAccountStore _accountStore;
        /// <summary>
        /// Kept alongside the one passed to the base so the catch blocks below can log exceptions
        /// directly.
        /// </summary>
        private readonly IAppLogger<InterventionPlanningViewModel> _logger;

        /// <summary>
        /// Dependencies come from the container. The settings service goes to the base class, and
        /// the account store scopes every request to the current company and client.
        /// </summary>
        public InterventionPlanningViewModel(IAppLogger<InterventionPlanningViewModel> logger, ErpUIService uiService, IERPService service, ILocalConfigService<InterventionPlanningViewSettings> settingsService, ERPAccountStore accountStore)
            : base(logger, uiService, settingsService)
        {
            _service = service;
            _accountStore = accountStore;
            _logger = logger;
        }
        #endregion

        #region État du planning
        /// <summary>
        /// Planned interventions from the last successful LoadDataAsync, unfiltered.
        /// RefreshPlanning filters this cache by technician and search term, so those filters need
        /// no service call.
        /// </summary>
        private List<BInterventionToPlan> _allPlannedInterventions = [];
        /// <summary>
        /// Stays null until an observation search succeeds, and a failed search keeps the previous
        /// value. RefreshPlanning substitutes an empty list for null.
        /// </summary>
        private List<PlanningObservationToList>? _allPlanningObservations;

        /// <summary>
        /// True only when there is a non-blank drag and drop status message to show.
        /// </summary>
        public bool HasDragDropStatus => !string.IsNullOrWhiteSpace(DragDropStatus);
        /// <summary>
        /// These are exact string comparisons. A mode other than Month or Week makes both flags
        /// false, and the title then falls back to the monthly label.
        /// </summary>
        public bool IsMonthView => PlanningViewMode == "Month";
        public bool IsWeekView => PlanningViewMode == "Week";
        public string PlanningViewTitle => IsWeekView ? "Planning hebdomadaire" : "Planning mensuel";
        /// <summary>
        /// Anything other than Sites, null included, counts as the intervention basket, so exactly
        /// one of IsInterventionView and IsSiteView is true.
        /// </summary>
        public bool IsInterventionView => BasketViewMode != "Sites";
        public bool IsSiteView => BasketViewMode == "Sites";
        public string BasketTitle => IsSiteView ? "Sites à planifier" : "Interventions à planifier";
        #endregion

        #region Filtres (conservés dans les réglages)
        /// <summary>
        /// Changing either bound of the period writes it to settings and reloads both planned and
        /// unplanned data from the service through LoadDataCommand.
        /// </summary>
        public DateTime FilterStartDate { get => CurrentSettings.FilterStartDate; set { CurrentSettings.FilterStartDate = value; OnPropertyChanged(); LoadDataCommand.Execute(null); } }
        public DateTime FilterEndDate { get => CurrentSettings.FilterEndDate; set { CurrentSettings.FilterEndDate = value; OnPropertyChanged(); LoadDataCommand.Execute(null); } }
        /// <summary>
        /// Search term and weekend visibility only rebuild the weeks from the cached interventions,
        /// with no service call.
        /// </summary>
        public string PlanningSearchTerm { get => CurrentSettings.PlanningSearchTerm; set { CurrentSettings.PlanningSearchTerm = value; OnPropertyChanged(); RefreshPlanning(); } }
        public bool IsSaturdayVisible { get => CurrentSettings.IsSaturdayVisible; set { CurrentSettings.IsSaturdayVisible = value; OnPropertyChanged(); RefreshPlanning(); } }
        public bool IsSundayVisible { get => CurrentSettings.IsSundayVisible; set { CurrentSettings.IsSundayVisible = value; OnPropertyChanged(); RefreshPlanning(); } }

        /// <summary>
        /// The site basket settings below only store the value and notify. They take effect the
        /// next time LoadSiteBasketItemsAsync runs, and a non-empty id list there overrides the
        /// text, postcode and flag filters.
        /// </summary>
        public List<int> SiteBasketIdsToLoad { get => CurrentSettings.SiteBasketIdsToLoad; set { CurrentSettings.SiteBasketIdsToLoad = value; OnPropertyChanged(); } }
        public SiteToList SiteBasketOriginSite { get => CurrentSettings.SiteBasketOriginSite; set { CurrentSettings.SiteBasketOriginSite = value; OnPropertyChanged(); } }
        public string SiteBasketSearchTerm { get => CurrentSettings.SiteBasketSearchTerm; set { CurrentSettings.SiteBasketSearchTerm = value; OnPropertyChanged(); } }
        public string SiteBasketCodePostal { get => CurrentSettings.SiteBasketCodePostal; set { CurrentSettings.SiteBasketCodePostal = value; OnPropertyChanged(); } }
        public string SitesSortMemberPath { get => CurrentSettings.SiteSortMemberPath; set { CurrentSettings.SiteSortMemberPath = value; OnPropertyChanged(); } }
        public bool SitesIsAscending { get => CurrentSettings.SiteSortIsAscending; set { CurrentSettings.SiteSortIsAscending = value; OnPropertyChanged(); } }
        public bool SiteFilter_InterventionWarning { get => CurrentSettings.SiteFilter_InterventionWarning; set { CurrentSettings.SiteFilter_InterventionWarning = value; OnPropertyChanged(); } }
        public bool SiteFilter_InterventionError { get => CurrentSettings.SiteFilter_InterventionError; set { CurrentSettings.SiteFilter_InterventionError = value; OnPropertyChanged(); } }
        public bool SiteFilter_CECloche { get => CurrentSettings.SiteFilter_CECloche; set { CurrentSettings.SiteFilter_CECloche = value; OnPropertyChanged(); } }
        public bool SiteFilter_CEParatonnerre { get => CurrentSettings.SiteFilter_CEParatonnerre; set { CurrentSettings.SiteFilter_CEParatonnerre = value; OnPropertyChanged(); } }

        /// <summary>
        /// Site ids chosen on the map for the intervention basket. When non-empty,
        /// LoadUnplannedInterventionsAsync searches by these sites instead of by the filters that
        /// follow.
        /// </summary>
        public List<int> UnplannedInterventionsBasketIdsToLoad { get => CurrentSettings.UnplannedInterventionsBasketIdsToLoad; set { CurrentSettings.UnplannedInterventionsBasketIdsToLoad = value; OnPropertyChanged(); } }
        public SiteToList UnplannedInterventionsBasketOriginSite { get => CurrentSettings.UnplannedInterventionsBasketOriginSite; set { CurrentSettings.UnplannedInterventionsBasketOriginSite = value; OnPropertyChanged(); } }
        public string InterventionBasketSearchTerm { get => CurrentSettings.InterventionBasketSearchTerm; set { CurrentSettings.InterventionBasketSearchTerm = value; OnPropertyChanged(); } }
        public string InterventionBasketCodePostal { get => CurrentSettings.InterventionBasketCodePostal; set { CurrentSettings.InterventionBasketCodePostal = value; OnPropertyChanged(); } }
        public bool InterventionBasketCECloche { get => CurrentSettings.InterventionBasketCECloche; set { CurrentSettings.InterventionBasketCECloche = value; OnPropertyChanged(); } }
        public bool InterventionBasketCEParatonnerre { get => CurrentSettings.InterventionBasketCEParatonnerre; set { CurrentSettings.InterventionBasketCEParatonnerre = value; OnPropertyChanged(); } }
        public bool InterventionBasketDepannage { get => CurrentSettings.InterventionBasketDepannage; set { CurrentSettings.InterventionBasketDepannage = value; OnPropertyChanged(); } }
        public bool InterventionBasketTravaux { get => CurrentSettings.InterventionBasketTravaux; set { CurrentSettings.InterventionBasketTravaux = value; OnPropertyChanged(); } }
        public string InterventionsSortMemberPath { get => CurrentSettings.InterventionSortMemberPath; set { CurrentSettings.InterventionSortMemberPath = value; OnPropertyChanged(); } }
        public bool InterventionsIsAscending { get => CurrentSettings.InterventionSortIsAscending; set { CurrentSettings.InterventionSortIsAscending = value; OnPropertyChanged(); } }
        #endregion

        #region Chargement du planning
        /// <summary>
        /// Sets labels and modes before any data loads. The basket display modes come from
        /// settings, while the planning and basket modes always start as Month and Interventions.
        /// </summary>
        protected override void InitializeDefaultState()
        {
            base.InitializeDefaultState();
            Title = "Planification";
            Subtitle = "Planification des interventions";
            IconKey = ErpIcons.InterventionPlanning;
            PlanningViewMode = "Month";
            BasketViewMode = "Interventions";
            InterventionViewMode = CurrentSettings.InterventionViewMode;
            SiteViewMode = CurrentSettings.SiteViewMode;
            // Sans période enregistrée, le mois en cours.
            if (CurrentSettings.FilterStartDate == default || CurrentSettings.FilterEndDate < CurrentSettings.FilterStartDate)
            {
                // Example: for a 31-day month, the start is day 1 and the end is day 1 of the next
                // month minus one day, which is day 31. The same reset applies when a saved end
                // precedes the saved start.
                CurrentSettings.FilterStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                CurrentSettings.FilterEndDate = CurrentSettings.FilterStartDate.AddMonths(1).AddDays(-1);
            }
        }

        /// <summary>
        /// Loads users first, then planned data. LoadDataAsync itself ends by loading the unplanned
        /// basket.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadUsersAsync();
            await LoadDataAsync();
        }

        /// <summary>
        /// Rechargé à l'ouverture de l'onglet.
        /// </summary>
        public void RefreshContent() => LoadDataCommand.Execute(null);

        /// <summary>
        /// Fetches all active users in one unpaged request, sorted by FullName. Each entry in
        /// AllUsersToSelect is pre-ticked when its Id is in the saved SelectedUsersIds, and a null
        /// saved list leaves all entries unticked. On a failed call both collections keep their
        /// previous content.
        /// </summary>
        private async Task LoadUsersAsync()
        {
            var result = await _service.ErpUsers_Search(new ErpUsersSearchRequest { IsActive = true, PageSize = null }, default);
            if (!HandleApiResult(result))
                return;
            var users = result.Data?.Items?.OrderBy(o => o.FullName).ToList() ?? [];
            AvailableUsers = new ObservableCollection<AppUserToList>(users);
            AllUsersToSelect = new ObservableCollection<ModelBaseToSelect<AppUserToList>>(users.Select(u =>
                new ModelBaseToSelect<AppUserToList>(u, CurrentSettings.SelectedUsersIds?.Contains(u.Id) == true)));
        }

        /// <summary>
        /// Charge les interventions planifiées et les observations des semaines affichées, puis les interventions à planifier.
        /// </summary>
        [RelayCommand]
        private async Task LoadDataAsync()
        {
            IsBusy = true;
            try
            {
                // The request starts on the Monday of the first shown week, so interventions in
                // the leading days before FilterStartDate are loaded too. This matches the weeks
                // that RefreshPlanning builds.
                var start = GetMonday(DateOnly.FromDateTime(FilterStartDate));
                var end = DateOnly.FromDateTime(FilterEndDate);
                var result = await _service.InterventionsToPlan_Search(new InterventionToPlanSearchRequest
                {
                    PageSize = null,
                    CompanyId = _accountStore.CurrentCompanyId,
                    ClientId = _accountStore.CurrentClientId,
                    IsActive = true,
                    IsPlaned = true,
                    StartDate = start,
                    EndDate = end
                }, default);
                // Returning here keeps the previous cache and weeks, and the finally block still
                // clears IsBusy.
                if (!HandleApiResult(result))
                    return;
                _allPlannedInterventions = result.Data?.Items?.ToList() ?? [];

                var observations = await _service.PlanningObservations_Search(new PlanningObservationSearchRequest
                {
                    CompanyId = _accountStore.CurrentCompanyId ?? 0,
                    StartDate = start,
                    EndDate = end
                }, default);
                // Observation failures are not reported. The planning then renders with whatever
                // observations an earlier load left.
                if (observations.IsSuccess)
                    _allPlanningObservations = observations.Data?.Observations;

                // Weeks are rebuilt before the basket loads, so the calendar updates even if the
                // basket request then fails.
                RefreshPlanning();
                await LoadUnplannedInterventionsAsync();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du chargement du planning");
                NotifyError("Erreur lors du chargement des interventions.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reconstruit les semaines affichées à partir des interventions chargées (filtre par technicien et recherche).
        /// </summary>
        private void RefreshPlanning()
        {
            // For an unset or inverted period, returns without rebuilding and leaves the current
            // weeks displayed.
            if (FilterStartDate == default || FilterEndDate < FilterStartDate)
                return;

            // A null SelectedUser keeps every intervention. Otherwise only interventions whose
            // SelectedUsers contain that user's Id remain, and an intervention with null
            // SelectedUsers is dropped.
            var interventions = _allPlannedInterventions
                .Where(i => SelectedUser == null || i.SelectedUsers?.Any(u => u.Id == SelectedUser.Id) == true)
                .Where(i => string.IsNullOrWhiteSpace(PlanningSearchTerm) || MatchesPlanningSearch(i))
                .ToList();

            var weeks = new List<PlannedWeekViewModel>();
            var end = DateOnly.FromDateTime(FilterEndDate);
            // Steps Monday to Monday, from the week containing FilterStartDate until a Monday
            // passes FilterEndDate. Example: for a period from a Thursday to a Tuesday, the first
            // week starts three days before the start, and the last week runs to the Sunday after
            // the end.
            for (var monday = GetMonday(DateOnly.FromDateTime(FilterStartDate)); monday <= end; monday = monday.AddDays(7))
            {
                var week = new CalendarWeek(monday, monday.AddDays(6));
                // Uses an overlap test, so an intervention appears in every week its start-to-end
                // span touches; one running from a Sunday to the following Tuesday appears in two
                // weeks. The planned start is nullable, so a missing start fails the comparison
                // and that intervention lands in no week. Every week receives the whole
                // observation list.
                var inWeek = interventions.Where(i => i.Date_Planifiee_Debut <= week.EndDate && i.Date_Planifiee_Fin >= week.StartDate)
                    .OrderBy(i => i.Date_Planifiee_Debut);
                weeks.Add(new PlannedWeekViewModel(week, new ObservableCollection<BInterventionToPlan>(inWeek),
                    _allPlanningObservations ?? [], IsSaturdayVisible, IsSundayVisible));
            }
            PlannedWeeks = new ObservableCollection<PlannedWeekViewModel>(weeks);
        }

        /// <summary>
        /// Turns DayOfWeek (Sunday 0 to Saturday 6) into days since Monday. Monday gives (1+6)%7 =
        /// 0, Wednesday gives (3+6)%7 = 2, and Sunday gives (0+6)%7 = 6. A Sunday therefore maps
        /// back to the Monday six days earlier, so weeks run Monday to Sunday.
        /// </summary>
        private DateOnly GetMonday(DateOnly date) => date.AddDays(-(((int)date.DayOfWeek + 6) % 7));

        /// <summary>
        /// Met en couleur les interventions des techniciens choisis ; sans choix, toutes.
        /// </summary>
        public void UpdateSelectedUsersHighlight(List<AppUserToList> selectedUsers)
        {
            // Visits every displayed intervention of every week; a null PlannedWeeks means nothing
            // is updated. An empty selection highlights everything. Otherwise an intervention is
            // highlighted when any of its technicians' Ids is selected, and one with null
            // technicians is not highlighted.
            foreach (var planned in PlannedWeeks?.SelectMany(w => w.DisplayInterventions) ?? [])
            {
                planned.IsHighlighted = selectedUsers.Count == 0
                    || planned.Intervention.SelectedUsers?.Any(u => selectedUsers.Any(s => s.Id == u.Id)) == true;
            }
        }

        /// <summary>
        /// Requires a saved intervention with a non-null Id and a current user holding the planning
        /// creation right. A null current user disables the command.
        /// </summary>
        private bool CanQuickMarkAsCompleted(BInterventionToPlan? intervention)
            => intervention?.Id != null && _accountStore.CurrentUser?.HasPermission(AccessRights.Interventions_PlanificationCreation) == true;

        /// <summary>
        /// Marque l'intervention comme réalisée aujourd'hui.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanQuickMarkAsCompleted))]
        private async Task QuickMarkAsCompletedAsync(BInterventionToPlan? intervention)
        {
            // The null-forgiving operators rely on CanQuickMarkAsCompleted having passed. The full
            // editable record is fetched, so the edit call sends the stored record with only
            // Date_Intervention set to today.
            var current = await _service.InterventionToPlan_GetForEditAsync(intervention!.Id!.Value);
            if (!HandleApiResult(current) || current.Data is null)
                return;
            current.Data.Date_Intervention = DateOnly.FromDateTime(DateTime.Today);
            if (HandleApiResult(await _service.InterventionToPlan_EditAsync(current.Data)))
            {
                NotifyInfo($"Intervention n° {intervention.Id} marquée comme terminée");
                // Tells other views listening for BInterventionToPlan changes that data changed.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
            }
            // Runs whether or not the edit succeeded and refreshes only the unplanned basket.
            await LoadUnplannedInterventionsAsync();
        }

        /// <summary>
        /// Ouvre l'observation du jour (la crée si le jour n'en a pas).
        /// </summary>
        [RelayCommand]
        private async Task EditPlanningObservationAsync(PlannedDayViewModel? day)
        {
            if (day is null)
                return;
            // An existing observation is passed by Id only. A missing one is prefilled with the
            // current company and the day's date.
            var observation = day.PlanningObservation is not null
                ? new BPlanningObservationToEdit { Id = day.PlanningObservation.Id }
                : new BPlanningObservationToEdit { CompanyId = _accountStore.CurrentCompanyId, DateObservation = day.Date };
            // Resolved from the application container, with the observation as an extra
            // constructor argument.
            var editor = ActivatorUtilities.CreateInstance<PlanningObservationEditViewModel>(App.CurrentApp.Services, observation);
            // Reloads the planning only when the dialog returns an observation with an Id. Any
            // other result, null included, leaves the planning as it is.
            if (await UI.OpenWindowDialogAsync<PlanningObservationEditView, BPlanningObservationToEdit>(editor) is { Id: not null })
                await LoadDataAsync();
        }
        #endregion

        #region Modes d'affichage
        /// <summary>
        /// The line and card flags compare against the enum values defined in the settings type.
        /// InitializeDefaultState copies the saved modes into InterventionViewMode and
        /// SiteViewMode.
        /// </summary>
        public bool IsInterventionViewLine => InterventionViewMode == InterventionPlanningViewSettings.UnplannedInterventionViewMode.Line;
        public bool IsInterventionViewCard => InterventionViewMode == InterventionPlanningViewSettings.UnplannedInterventionViewMode.Card;
        public bool IsSiteViewLine => SiteViewMode == InterventionPlanningViewSettings.SiteToPlanViewMode.Line;
        public bool IsSiteViewCard => SiteViewMode == InterventionPlanningViewSettings.SiteToPlanViewMode.Card;
        #endregion

        #region Commands
        /// <summary>
        /// Fills SiteBasketItems in a single page of int.MaxValue items. A non-empty
        /// SiteBasketIdsToLoad, set by the map dialog, wins and searches by those ids with only
        /// sorting and the active flag. Otherwise the search uses the term, postcode, company,
        /// client and the four alert and equipment flags.
        /// </summary>
        [RelayCommand]
        private async Task LoadSiteBasketItemsAsync()
        {
            try
            {
                Status = "Chargement des sites...";


                if (SiteBasketIdsToLoad != null && SiteBasketIdsToLoad.Any())
                {
                    SiteSearchByIdRequest searchRequestById = new SiteSearchByIdRequest { SitesIdsToSearch = SiteBasketIdsToLoad, SortMember = SitesSortMemberPath, IsAscending = SitesIsAscending, PageSize = int.MaxValue, IsActive = true };
                    Fenvanex.Framework.Net.UI.Core.Model.ApiResult<SiteSearchByIdResponse> outById = await _service.Sites_SearchByIdsAsync(searchRequestById, CancellationToken.None);
                    // Settings are saved right after the call and before checking success, so the
                    // current basket options persist even when the search fails.
                    SaveSettings();

                    if (outById.IsSuccess)
                    {
                        List<SiteToList> listToShow = new List<SiteToList>();
                        if (outById.Data?.Items != null)
                        {
                            listToShow.AddRange(outById.Data.Items);
                        }
                        foreach (SiteToList item in listToShow)
                        {
                            // Both the client postcode and the site postcode get a colour from the
                            // current account's department configuration.
                            item.HexColorClient = CodePostalHelper.GetCodePostalColor(item.CodePostalClient, _accountStore.DepartementsConfiguration);
                            item.HexColorSite = CodePostalHelper.GetCodePostalColor(item.Site_CodePostal, _accountStore.DepartementsConfiguration);
                        }
                        // The list is replaced only on success; on failure the previous list stays
                        // and Status carries the error message.
                        SiteBasketItems = new ObservableCollection<SiteToList>(listToShow);
                    }
                    else
                    {
                        Status = outById.ErrorMessage ?? "Une erreur est survenue lors du chargement des données.";
                        NotifyError(Status);
                    }
                }
                else
                {
                    SiteSearchRequest searchRequest = new SiteSearchRequest { SearchTerm = SiteBasketSearchTerm, PageSize = int.MaxValue, CompanyId = _accountStore.CurrentCompanyId, ClientId = _accountStore.CurrentClientId, CodePostal = SiteBasketCodePostal, SortMember = SitesSortMemberPath, IsAscending = SitesIsAscending, IsActive = true };
                    searchRequest.HasAlerteInterventionWarning = SiteFilter_InterventionWarning;
                    searchRequest.HasAlerteInterventionError = SiteFilter_InterventionError;
                    searchRequest.HasCECloche = SiteFilter_CECloche;
                    searchRequest.HasCEParatonnerre = SiteFilter_CEParatonnerre;

                    Fenvanex.Framework.Net.UI.Core.Model.ApiResult<SiteSearchResponse> outSearch = await _service.Sites_SearchAsync(searchRequest, CancellationToken.None);
                    // Same save-before-check order as the by-id branch.
                    SaveSettings();

                    if (outSearch.IsSuccess)
                    {
                        List<SiteToList> listToShow = new List<SiteToList>();
                        if (outSearch.Data?.Items != null)
                        {
                            listToShow.AddRange(outSearch.Data.Items);
                        }
                        foreach (SiteToList item in listToShow)
                        {
                            item.HexColorClient = CodePostalHelper.GetCodePostalColor(item.CodePostalClient, _accountStore.DepartementsConfiguration);
                            item.HexColorSite = CodePostalHelper.GetCodePostalColor(item.Site_CodePostal, _accountStore.DepartementsConfiguration);
                        }
                        SiteBasketItems = new ObservableCollection<SiteToList>(listToShow);
                    }
                    else
                    {
                        Status = outSearch.ErrorMessage ?? "Une erreur est survenue lors du chargement des données.";
                        NotifyError(Status);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur dans LoadDataAsync");
                NotifyError("Erreur lors du chargement des sites.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fills UnplannedInterventions with active interventions not marked as planned. They are
        /// chosen either by the map-selected site ids or by the basket filters.
        /// IsBusyForUnplannedInterventions covers only this basket while it loads.
        /// </summary>
        [RelayCommand]
        private async Task LoadUnplannedInterventionsAsync()
        {
            try
            {
                Status = "Chargement des interventions...";

                IsBusyForUnplannedInterventions = true;
                if (UnplannedInterventionsBasketIdsToLoad != null && UnplannedInterventionsBasketIdsToLoad.Any())
                {
                    // The by-id search filters on the sites in
                    // UnplannedInterventionsBasketIdsToLoad and keeps the company and client
                    // scope. It drops the text, postcode and type flags.
                    InterventionToPlanSearchRequest searchRequestById = new InterventionToPlanSearchRequest { CompanyId = _accountStore.CurrentCompanyId, ClientId = _accountStore.CurrentClientId, SitesIdsToSearch = UnplannedInterventionsBasketIdsToLoad, SortMember = InterventionsSortMemberPath, IsAscending = InterventionsIsAscending, PageSize = int.MaxValue, IsActive = true, IsPlaned = false };
                    Fenvanex.Framework.Net.UI.Core.Model.ApiResult<BInterventionToPlanSearchResponse> outById = await _service.InterventionsToPlan_Search(searchRequestById, CancellationToken.None);
                    SaveSettings();

                    if (outById.IsSuccess)
                    {
                        List<BInterventionToPlan> listToShow = new List<BInterventionToPlan>();
                        if (outById.Data?.Items != null)
                        {
                            listToShow.AddRange(outById.Data.Items);
                        }
                        foreach (BInterventionToPlan item in listToShow)
                        {
                            // Items without a site get no colours.
                            if (item.Site != null)
                            {
                                item.HexColorClient = CodePostalHelper.GetCodePostalColor(item.Site.CodePostalClient, _accountStore.DepartementsConfiguration);
                                item.HexColorSite = CodePostalHelper.GetCodePostalColor(item.Site.Site_CodePostal, _accountStore.DepartementsConfiguration);
                            }
                        }

                        // Items that already have a planned start are removed client-side as well.
                        // This branch orders by Id descending, replacing the requested sort order.
                        UnplannedInterventions = new ObservableCollection<BInterventionToPlan>(listToShow.Where(i => !i.Date_Planifiee_Debut.HasValue).OrderByDescending(i => i.Id));
                    }
                    else
                    {
                        Status = outById.ErrorMessage ?? "Une erreur est survenue lors du chargement des données.";
                        NotifyError(Status);
                    }
                }
                else
                {
                    // Filter search using the term, postcode and the four type flags. Unlike the
                    // by-id branch, it does not call SaveSettings.
                    InterventionToPlanSearchRequest searchRequest = new InterventionToPlanSearchRequest { SearchTerm = InterventionBasketSearchTerm, CompanyId = _accountStore.CurrentCompanyId, ClientId = _accountStore.CurrentClientId, CodePostal = InterventionBasketCodePostal, IsCECloche = InterventionBasketCECloche, IsCEParatonnerre = InterventionBasketCEParatonnerre, IsDepannage = InterventionBasketDepannage, IsTravaux = InterventionBasketTravaux, SortMember = InterventionsSortMemberPath, IsAscending = InterventionsIsAscending, PageSize = int.MaxValue, IsActive = true, IsPlaned = false };
                    Fenvanex.Framework.Net.UI.Core.Model.ApiResult<BInterventionToPlanSearchResponse> outSearch = await _service.InterventionsToPlan_Search(searchRequest, CancellationToken.None);

                    if (outSearch.IsSuccess)
                    {
                        List<BInterventionToPlan> listToShow = new List<BInterventionToPlan>();
                        if (outSearch.Data?.Items != null)
                        {
                            listToShow.AddRange(outSearch.Data.Items);
                        }
                        foreach (BInterventionToPlan item in listToShow)
                        {
                            if (item.Site != null)
                            {
                                item.HexColorClient = CodePostalHelper.GetCodePostalColor(item.Site.CodePostalClient, _accountStore.DepartementsConfiguration);
                                item.HexColorSite = CodePostalHelper.GetCodePostalColor(item.Site.Site_CodePostal, _accountStore.DepartementsConfiguration);
                            }
                        }
                        // Keeps the server order from InterventionsSortMemberPath and
                        // InterventionsIsAscending.
                        UnplannedInterventions = new ObservableCollection<BInterventionToPlan>(listToShow.Where(i => !i.Date_Planifiee_Debut.HasValue));
                    }
                    else
                    {
                        Status = outSearch.ErrorMessage ?? "Une erreur est survenue lors du chargement des données.";
                        NotifyError(Status);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur dans LoadDataAsync");
                NotifyError("Erreur lors du chargement des interventions.");
            }
            finally
            {
                IsBusyForUnplannedInterventions = false;
                // Also clears IsBusy. When called from LoadDataAsync, the flag is therefore
                // already false before that method's own finally runs.
                IsBusy = false;
            }
        }

        [RelayCommand]
        private void PlanNew()
        {
            // Starts a new active intervention dated today. The close callback does not look at
            // any window result: it always broadcasts a change and reloads planned and unplanned
            // data.
            BInterventionToEdit intervention = new BInterventionToEdit()
            {
                Date_Planifiee_Debut = DateOnly.FromDateTime(DateTime.Now.Date),
                IsActive = true
            };

            InterventionEditViewModel vm = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, intervention);

            UI.OpenWindow<InterventionEditView, object>(vm, onClosed: async () =>
            {
                EntityChangedMessage<BInterventionToEdit> msg = new();
                _ = WeakReferenceMessenger.Default.Send(msg);

                await LoadDataCommand.ExecuteAsync(null);
            });
        }

        [RelayCommand]
        private void PlanIntervention(BInterventionToPlan intervention)
        {
            if (intervention != null)
            {
                // The list item and a false flag are passed as constructor arguments. Closing the
                // window broadcasts a change and reloads everything through LoadDataCommand.
                InterventionToPlanEditViewModel vm = ActivatorUtilities.CreateInstance<InterventionToPlanEditViewModel>(App.CurrentApp.Services, intervention, false);

                UI.OpenWindow<InterventionToPlanEditView, object>(vm, onClosed: async () =>
                {
                    EntityChangedMessage<BInterventionToPlan> msg = new();
                    _ = WeakReferenceMessenger.Default.Send(msg);

                    await LoadDataCommand.ExecuteAsync(null);
                });
            }
        }

        /// <summary>
        /// Only saved interventions, which have an Id, can be opened in the full editor.
        /// </summary>
        private bool CanEditIntervention(BInterventionToPlan intervention)
        {
            return intervention != null && intervention.Id.HasValue;
        }

        [RelayCommand(CanExecute = nameof(CanEditIntervention))]
        private void EditIntervention(BInterventionToPlan intervention)
        {
            if (intervention != null && intervention.Id.HasValue)
            {
                // Only the Id is put in the edit model handed to the editor.
                BInterventionToEdit interventionToEdit = new BInterventionToEdit() { Id = intervention.Id };
                InterventionEditViewModel vm = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, interventionToEdit);

                // Closing broadcasts a BInterventionToEdit change but does not reload this view
                // itself.
                UI.OpenWindow<InterventionEditView, object>(vm, onClosed: () =>
                {
                    // Send a dummy message to notify other views that data has changed
                    EntityChangedMessage<BInterventionToEdit> msg = new();
                    _ = WeakReferenceMessenger.Default.Send(msg);
                });
            }
        }

        private bool CanShowSiteFromIntervention(BInterventionToPlan intervention)
        {
            return intervention != null && intervention.Site != null;
        }

        [RelayCommand(CanExecute = nameof(CanShowSiteFromIntervention))]
        private void ShowSiteFromIntervention(BInterventionToPlan intervention)
        {
            if (intervention != null && intervention.Site != null)
            {
                // Opens the intervention's site in the site editor by Id. The guard repeats
                // CanShowSiteFromIntervention.
                BSiteToEdit siteToEdit = new BSiteToEdit() { Id = intervention.Site.Id };
                SiteEditViewModel vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, siteToEdit);

                UI.OpenWindow<SiteEditView, object>(vm, onClosed: () =>
                {
                    // Send a dummy message to notify other views that data has changed
                    EntityChangedMessage<BSiteToEdit> msg = new();
                    _ = WeakReferenceMessenger.Default.Send(msg);
                });
            }
        }

        private bool CanShowSiteFromSite(SiteToList site)
        {
            return site != null;
        }

        [RelayCommand(CanExecute = nameof(CanShowSiteFromSite))]
        private void ShowSiteFromSite(SiteToList site)
        {
            if (site != null)
            {
                // Same as ShowSiteFromIntervention, but starting from a basket site instead of an
                // intervention.
                BSiteToEdit siteToEdit = new BSiteToEdit() { Id = site.Id };
                SiteEditViewModel vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, siteToEdit);

                UI.OpenWindow<SiteEditView, object>(vm, onClosed: () =>
                {
                    // Send a dummy message to notify other views that data has changed
                    EntityChangedMessage<BSiteToEdit> msg = new();
                    _ = WeakReferenceMessenger.Default.Send(msg);
                });
            }
        }

        private bool CanShowDevis(BInterventionToPlan intervention)
        {
            return intervention != null && intervention.DevisId.HasValue;
        }

        [RelayCommand(CanExecute = nameof(CanShowDevis))]
        private void ShowDevis(BInterventionToPlan intervention)
        {
            if (intervention != null && intervention.DevisId.HasValue)
            {
                // Opens the quote by Id within the current company. There is no close callback, so
                // nothing is refreshed afterwards.
                BDevisToEdit devisToEdit = new BDevisToEdit() { Id = intervention.DevisId, CompanyId = _accountStore.CurrentCompanyId };
                DevisEditViewModel vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, devisToEdit);

                UI.OpenWindow<DevisEditView, object>(vm);
            }
        }

        /// <summary>
        /// Always enabled, for any parameter including null.
        /// </summary>
        private bool CanOpenCartoFromSite(SiteToList site)
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanOpenCartoFromSite))]
        private async Task OpenCartoFromSite(SiteToList site)
        {
            // The map dialog starts from the given site. Its return value is discarded, and only
            // ResultSitesIds is read afterwards.
            InterventionCartoSelectViewModel vm = ActivatorUtilities.CreateInstance<InterventionCartoSelectViewModel>(App.CurrentApp.Services, site);

            _ = await UI.ShowDialogAsync<InterventionCartoSelectView, SiteToList>(vm);

            // A null or empty selection leaves the basket unchanged. Otherwise the origin site and
            // ids go to settings and take over the next site basket load; no reload is triggered
            // here.
            if (vm.ResultSitesIds != null && vm.ResultSitesIds.Any())
            {
                SiteBasketOriginSite = site;
                SiteBasketIdsToLoad = vm.ResultSitesIds;
            }
        }

        [RelayCommand]
        private void SiteBasketClearOriginSite()
        {
            // Clearing both returns the site basket to filter-based search on its next load.
            SiteBasketOriginSite = null;
            SiteBasketIdsToLoad = null;
        }

        /// <summary>
        /// Always enabled; OpenCartoFromIntervention checks for a site itself.
        /// </summary>
        private bool CanOpenCartoFromIntervention(BInterventionToPlan item)
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanOpenCartoFromIntervention))]
        private async Task OpenCartoFromIntervention(BInterventionToPlan intervention)
        {
            // Without a site the command does nothing. The extra true is passed as a constructor
            // argument to the map dialog.
            if (intervention.Site != null)
            {
                InterventionCartoSelectViewModel vm = ActivatorUtilities.CreateInstance<InterventionCartoSelectViewModel>(App.CurrentApp.Services, intervention.Site, true);

                _ = await UI.ShowDialogAsync<InterventionCartoSelectView, SiteToList>(vm);

                // Same rule as for sites: only a non-empty selection replaces the origin and ids,
                // and loading waits for the next basket refresh.
                if (vm.ResultSitesIds != null && vm.ResultSitesIds.Any())
                {
                    UnplannedInterventionsBasketOriginSite = intervention.Site;
                    UnplannedInterventionsBasketIdsToLoad = vm.ResultSitesIds;
                }
            }
        }

        [RelayCommand]
        private void UnplannedInterventionBasketClearOriginSite()
        {
            // Clearing both returns the intervention basket to filter-based search on its next
            // load.
            UnplannedInterventionsBasketOriginSite = null;
            UnplannedInterventionsBasketIdsToLoad = null;
        }
        #endregion

        public void SaveSettings()
        {
            // Copies the ticked users' Ids into settings; the value is null when AllUsersToSelect
            // has not been loaded. LoadUsersAsync reads this list back to pre-tick users.
            CurrentSettings.SelectedUsersIds = AllUsersToSelect?.Where(o => o.IsSelected).Select(o => o.ItemToSelect.Id).ToList();

            // Saves the whole settings object, which every filter property writes to, under this
            // class's type name.
            _settingsService.Save(GetType().Name, CurrentSettings);
        }
    }
}
