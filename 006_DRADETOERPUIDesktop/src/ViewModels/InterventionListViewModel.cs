/*
 * Backs a WPF list of interventions in which every filter property reads and writes the persisted
 * CurrentSettings object and schedules a debounced search whenever it changes. The planning-state
 * checklist and the technician checklist subscribe to each entry's PropertyChanged, so ticking an
 * entry also schedules a search. SearchCoreAsync builds the request from the filters, the account
 * store and the optional SiteId, then writes the chosen states and users back to the settings and
 * saves them. The add, edit, delete and print commands act on SelectedItem or a chosen site. Edit
 * windows report changes through service_InterventionChanged, which broadcasts a message and
 * refreshes the list.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class InterventionListViewModel : ERPListViewModelBase<InterventionToList, InterventionListViewSettings>
{
    /// <summary>
    /// Wraps a planning-state enum value with its display name. The description, colour and icon
    /// are computed from Etat on every read, so only Etat and Nom are stored.
    /// </summary>
    public class InterventionEtatPlanificationForDisplay
    {
        public InterventionEtatPlanification Etat { get; set; }
        public string Nom { get; set; } = null!;
        public string Description => Etat.InterventionEtatPlanification_GetDescription();
        public string Color => Etat.GetEtatIntervention_HexColor();
        public string IconName => EtatInterventionHelper.GetIconName(Etat);
        public Geometry IconGeometry => EtatInterventionHelper.GetIconGeometry(Etat);
    }

    private ObservableCollection<ModelBaseToSelect<InterventionEtatPlanificationForDisplay>> allEtatsInterventionToSelect;
    /// <summary>
    /// Raises the change notification by hand because the whole collection is replaced. Ticking or
    /// unticking a single entry is tracked through the per-entry handler attached in
    /// InitializeDefaultState.
    /// </summary>
    public ObservableCollection<ModelBaseToSelect<InterventionEtatPlanificationForDisplay>> AllEtatsInterventionToSelect
    {
        get => allEtatsInterventionToSelect;
        set
        {
            allEtatsInterventionToSelect = value;
            OnPropertyChanged(nameof(AllEtatsInterventionToSelect));
        }
    }

    [ObservableProperty]
    private ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect;
    public static readonly string ViewTitle = "Interventions";
    public static readonly string ViewSubtitle = "Liste des interventions";
    private readonly ERPAccountStore _accountStore;

    [ObservableProperty]
    private int? siteId;

    /// <summary>
    /// The generated setter calls this only when the value actually changes. Passing a non-null
    /// siteId to the constructor therefore starts a search during construction, while a null siteId
    /// does not.
    /// </summary>
    partial void OnSiteIdChanged(int? value)
    {
        SearchCommand.Execute(null);
        AddCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Most of these setters schedule a debounced search, and unticking each entry also fires its
    /// handler. The date range is reset to the current month: day 1 plus one month minus one day
    /// gives the last day, so a 30-day month yields days 1 to 30. The state selection is cleared
    /// without a null check, while the user selection uses null-conditional access.
    /// </summary>
    protected override void EraseFilters()
    {
        FilterOnlyActiveItems = true;
        FilterCodePostal = string.Empty;
        foreach (ModelBaseToSelect<InterventionEtatPlanificationForDisplay> etat in AllEtatsInterventionToSelect)
        {
            etat.IsSelected = false;
        }
        CurrentSettings.SelectedEtatsIntervention.Clear();
        foreach (ModelBaseToSelect<AppUserToList> user in AllUsersToSelect)
        {
            user.IsSelected = false;
        }
        CurrentSettings?.SelectedUsersIds?.Clear();
        FilterStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        FilterEndDate = FilterStartDate.Value.AddMonths(1).AddDays(-1);
        FilterOnlyActiveItems = true;
        SearchTerm = string.Empty;
        base.EraseFilters();
    }
    public InterventionListViewModel(
        IAppLogger<InterventionListViewModel> logger,
        IDesktopUIService uIService,
        IERPService service,
        ILocalConfigService<InterventionListViewSettings> settingsService,
        ERPAccountStore accountStore,
        int? siteId = null
    )
        : base(logger, uIService, settingsService, service)
    {
        // These sort values are only defaults. InitSort below replaces them with the sort stored
        // in the settings.
        IsEraseFiltersVisible = true;
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = "Wrench";
        SortDirection = ListSortDirection.Descending;
        SortMemberPath = "Date_Planifiee_Debut_ForSort";
        // The account store is assigned before SiteId because setting SiteId can start a search,
        // and SearchCoreAsync reads the store.
        _accountStore = accountStore;
        SiteId = siteId;
        // Starts with an empty user list so that EraseFilters and SearchCoreAsync can enumerate it
        // before LoadUsersAsync has filled it.
        AllUsersToSelect = [];
    }
    protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
    {
        // Ignores the arguments it receives and restores the sort path and direction saved in the
        // settings.
        base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
    }
    /// <summary>
    /// Rebuilds the state checklist with one entry per value from
    /// InterventionEtatPlanification_GetAll and pre-ticks each state found in the saved selection.
    /// The handler is attached before the entry is pre-ticked.
    /// </summary>
    protected override void InitializeDefaultState()
    {
        base.InitializeDefaultState();
        AllUsersToSelect = [];
        AllEtatsInterventionToSelect = [];
        foreach (var etat in InterventionEtatPlanification_GetAll())
        {
            var newLine = new ModelBaseToSelect<InterventionEtatPlanificationForDisplay>(new()
            {
                Etat = etat.Item1,
                Nom = etat.Item2
            });
            newLine.PropertyChanged += InterventionEtatPlanification_PropertyChanged;
            if (CurrentSettings.SelectedEtatsIntervention.Any(o => o == newLine.ItemToSelect.Etat))
            {
                newLine.IsSelected = true;
            }
            AllEtatsInterventionToSelect.Add(newLine);
        }
        // Notifies again after filling, since the setter at the start fired while the collection
        // was still empty.
        OnPropertyChanged(nameof(AllEtatsInterventionToSelect));
    }

    /// <summary>
    /// Reacts to any property change on a state entry, not only IsSelected. It also refreshes the
    /// visibility of the planned-date range, because that visibility depends on the selected
    /// states.
    /// </summary>
    private void InterventionEtatPlanification_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        TriggerDebouncedSearch();
        OnPropertyChanged(nameof(DisplayPlanificationSelectionDates));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        if (CurrentSettings.PageSize.HasValue)
        {
            // The saved page size is applied before the first search so the first page uses it.
            InitPaging(CurrentSettings.PageSize.Value);
        }
        // Users are loaded before the first search so their restored selection is included in
        // UsersIds.
        await LoadUsersAsync();
        await base.SearchCommand.ExecuteAsync(null);
    }
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(PageSize))
        {
            // Copies PageSize into the settings. It is persisted the next time SaveSettings runs
            // in SearchCoreAsync.
            CurrentSettings.PageSize = base.PageSize;
        }
    }
    /// <summary>
    /// True when no state is ticked or when any ticked state is other than NonPlannifiee. Ticking
    /// only NonPlannifiee gives false, and so does a null checklist, because the null result fails
    /// the pattern.
    /// </summary>
    public bool DisplayPlanificationSelectionDates => AllEtatsInterventionToSelect?.Where(o => o.IsSelected)?.Select(o => o.ItemToSelect.Etat) is IEnumerable<InterventionEtatPlanification> selectedEtats
        && (!selectedEtats.Any() || selectedEtats.Any(o => o != InterventionEtatPlanification.NonPlannifiee));

    /// <summary>
    /// Like the filters below, this stores its value directly in CurrentSettings so it persists,
    /// then notifies and schedules a search.
    /// </summary>
    public string? SearchTerm
    {
        get => CurrentSettings.SearchTerm;
        set
        {
            CurrentSettings.SearchTerm = value;
            OnPropertyChanged(nameof(SearchTerm));
            TriggerDebouncedSearch();
        }
    }

    public bool FilterOnlyActiveItems
    {
        get => CurrentSettings.FilterOnlyActiveItems;
        set
        {
            CurrentSettings.FilterOnlyActiveItems = value;
            OnPropertyChanged(nameof(FilterOnlyActiveItems));
            TriggerDebouncedSearch();
        }
    }
    public string? FilterCodePostal
    {
        get => CurrentSettings.FilterCodePostal;
        set
        {
            CurrentSettings.FilterCodePostal = value;
            OnPropertyChanged(nameof(FilterCodePostal));
            TriggerDebouncedSearch();
        }
    }
    public DateTime? FilterStartDate
    {
        get => CurrentSettings.FilterStartDate;
        set
        {
            CurrentSettings.FilterStartDate = value;
            OnPropertyChanged(nameof(FilterStartDate));
            TriggerDebouncedSearch();
        }
    }
    public DateTime? FilterEndDate
    {
        get => CurrentSettings.FilterEndDate;
        set
        {
            CurrentSettings.FilterEndDate = value;
            OnPropertyChanged(nameof(FilterEndDate));
            TriggerDebouncedSearch();
        }
    }
    protected override async Task<BaseSearchResponse<InterventionToList>> SearchCoreAsync(CancellationToken cancelToken)
    {
        var searchRequest = BuildBaseRequest<InterventionSearchRequest>();
        searchRequest.SearchTerm = SearchTerm;
        searchRequest.ClientId = _accountStore.CurrentClientId;
        searchRequest.SiteId = SiteId;
        // An unticked box sends null rather than false, so inactive items are not filtered out.
        searchRequest.IsActive = FilterOnlyActiveItems ? true : null;
        searchRequest.CodePostal = FilterCodePostal;
        var etatsPlanificationFilter = AllEtatsInterventionToSelect.Where(o => o.IsSelected).Select(o => o.ItemToSelect.Etat).ToList();
        searchRequest.EtatsPlanificationFilter = etatsPlanificationFilter;
        searchRequest.StartDate = FilterStartDate;
        searchRequest.EndDate = FilterEndDate;
        searchRequest.CompanyId = _accountStore.CurrentCompanyId;
        // Entries whose ItemToSelect is null are skipped.
        searchRequest.UsersIds = [.. AllUsersToSelect.Where(o => o.IsSelected && o.ItemToSelect is not null).Select(o => o.ItemToSelect.Id)];
        var result = await _service.Interventions_Search(searchRequest, cancelToken);
        // The selections are written and saved before the result is checked, so they persist even
        // when the search fails.
        CurrentSettings.SelectedEtatsIntervention = etatsPlanificationFilter;
        CurrentSettings.SelectedUsersIds = searchRequest.UsersIds;
        SaveSettings();
        if (HandleApiResult(result))
        {
            return result.Data!;
        }
        // Returns null when HandleApiResult rejects the result.
        return null!;
    }
    /// <summary>
    /// Fetches active technicians. The list is replaced only when the call succeeds and Items is a
    /// List&lt;AppUserToList&gt;; otherwise the current list stays. Users are sorted by FullName.
    /// </summary>
    private async Task LoadUsersAsync()
    {
        var request = new ErpUsersSearchRequest() { IsActive = true, IsTechnicien = true };
        var result = await _service.ErpUsers_Search(request, default);
        if (
            result is not null
            && HandleApiResult(result)
            && result.Data?.Items is List<AppUserToList> users
        )
        {
            AllUsersToSelect = [];
            foreach (var item in users.OrderBy(o => o.FullName))
            {
                ModelBaseToSelect<AppUserToList> addedUser = new(item);
                if (CurrentSettings?.SelectedUsersIds?.Any(o => o == addedUser.ItemToSelect.Id) == true)
                {
                    addedUser.IsSelected = true;
                };
                AllUsersToSelect.Add(addedUser);
                // The handler is attached after the saved selection is restored, so restoring it
                // does not start a search.
                addedUser.PropertyChanged += AddedUser_PropertyChanged;
            }
        }
    }

    private void AddedUser_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        TriggerDebouncedSearch();
    }

    public override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        // The CanExecute state of all four commands depends on SelectedItem, so each is refreshed
        // when the selection changes.
        AddCommand.NotifyCanExecuteChanged();
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
        PrintCommand.NotifyCanExecuteChanged();
    }
    private bool CanDeleteSelection() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        var item = SelectedItem;
        if (item is not null)
        {
            var message = $"Êtes-vous sûr de vouloir supprimer l'intervention du site {item.Site?.Nom_Site}?";
            // The completion date wins. A planned range is shown only when both ends are set, so a
            // record with just one planned date is described as "non planifiée".
            if (item.Date_Intervention.HasValue)
            {
                message += $"{Environment.NewLine}(réalisée le {item.Date_Intervention.Value.ToShortDateString()})";
            }
            else if (item.Date_Planifiee_Debut.HasValue && item.Date_Planifiee_Fin.HasValue)
            {
                message += $"{Environment.NewLine}(planifiée entre le {item.Date_Planifiee_Debut.Value.ToShortDateString()} et le {item.Date_Planifiee_Fin.Value.ToShortDateString()})";
            }
            else
            {
                message += $"{Environment.NewLine}(non planifiée)";
            }

            if (await UI.ConfirmAsync<ValidationDialogView>(message, vm =>
            {
                vm.IconValidationKey = "DeleteAlertOutline";
                vm.LabelForValidation = "Supprimer !";
            }))
            {
                IsBusy = true;
                var deleteResult = await _service.Intervention_DeleteAsync(item.Id.Value);
                IsBusy = false;
                if (HandleApiResult(deleteResult)) NotifyInfo("Suppression effectuée !");
                // The list is searched again whether or not the delete succeeded.
                SearchCommand.Execute(null);
            }
        }
    }

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private async Task Add()
    {
        SiteToList? siteToUse = null;
        if (SiteId is not null)
        {
            var siteSearchResult = await _service.Sites_SearchByIdsAsync(new() { SitesIdsToSearch = [SiteId.Value] }, default);
            if (HandleApiResult(siteSearchResult))
            {
                siteToUse = siteSearchResult.Data?.Items?.FirstOrDefault();
            }
        }
        if (siteToUse is null)
        {
            SiteSelectViewModel vm = ActivatorUtilities.CreateInstance<SiteSelectViewModel>(App.CurrentApp.Services);
            siteToUse = await UI.ShowDialogAsync<SiteSelectView, SiteToList?>(vm);
        }
        if (siteToUse is not null)
        {
            BInterventionToEdit model = new()
            {
                Date_Appel = DateOnly.FromDateTime(DateTime.Now.Date),
                Heure_Appel = TimeOnly.FromDateTime(DateTime.Now),
                Site = siteToUse,
                IsActive = true
            };
            InterventionEditViewModel vm = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, model);
            UI.OpenWindow<InterventionEditView, object>(vm, null, false, service_InterventionChanged);
        }
    }
    private bool CanAdd() => _service is not null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem is not null)
        {
            BInterventionToEdit model = new()
            {
                Id = SelectedItem.Id
            };
            InterventionEditViewModel vm = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, model);
            UI.OpenWindow<InterventionEditView, object>(vm, null, false, service_InterventionChanged);
        }
    }

    /// <summary>
    /// Called back by edit windows. It notifies other listeners through WeakReferenceMessenger,
    /// then refreshes this list. Being async void, its exceptions are not returned to a caller.
    /// </summary>
    private async void service_InterventionChanged()
    {
        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToEdit>());
        await SearchCommand.ExecuteAsync(null);
    }
    private bool CanEdit() => SelectedItem is not null;
    private bool CanPrint() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintAsync()
    {
        IsBusy = true;
        try
        {
            ApiResult<BInterventionToEdit>? result = await _service.Intervention_GetForEditAsync(SelectedItem.Id.Value);
            if (result?.Data is not null)
            {
                var client = _accountStore.CurrentCompany?.Id ?? 1;
                var printResult = await _service.Intervention_PrintAsync(result.Data, client);
                if (printResult?.Data?.ReportData is not null)
                {
                    _service.OpenByteArrayAsPdf($"Intervention_{SelectedItem.Id}_Rapport.pdf", printResult.Data.ReportData);
                }
            }
        }
        finally
        {
            IsBusy = false;
        }
    }
}
