/*
 * Lists invoice payments for the current company and client, filtered by text, a date range and
 * automatic/manual flags that live in persisted settings. Each filter setter writes straight into
 * CurrentSettings and starts a debounced search. SearchCoreAsync builds a ReglementSearchRequest
 * from those values and the account store, calls the service, then saves the settings. Selection
 * changes refresh command availability and totals. Editing opens a window whose callback sends an
 * EntityChangedMessage, a successful delete sends one too, and Receive answers that message with a
 * new search.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

/// <summary>
/// Holds the filter and page-size state the view model reads and writes; the sort fields used by
/// InitSort come from the base settings type, and the whole object is saved after every search.
/// </summary>
public class ReglementListViewSettings : DesktopViewSettings
{
    public string SearchTerm { get; set; } = string.Empty;
    public DateTime? FiltreDateFrom { get; set; }
    public DateTime? FiltreDateTo { get; set; }
    /// <summary>
    /// Both on by default, as in ReglementSearchRequest, so a first opening lists every payment.
    /// </summary>
    public bool ShowAutomatic { get; set; } = true;
    public bool ShowManual { get; set; } = true;
    /// <summary>
    /// Null leaves paging at the base default: InitializeAsync calls InitPaging only when a value
    /// is present, and OnPropertyChanged copies the base PageSize back here.
    /// </summary>
    public int? PageSize { get; set; }
}

/// <summary>
/// ViewModel Liste des règlements factures — mode consultation + édition + suppression.
/// </summary>
partial class ReglementListViewModel 
    : ERPListViewModelBase<ReglementToList, ReglementListViewSettings>
    , IRecipient<EntityChangedMessage<BReglementToEdit>>
{
    private readonly ERPAccountStore _accountStore;

    #region HEADER PART

    public override string Title    => "Règlements";
    public override string Subtitle => "Historique des règlements factures";
    public override string IconKey  => "WalletOutline";

    #endregion
    #region FILTER PART

    /// <summary>
    /// The filter properties keep no field of their own, so their values are saved with the
    /// settings, and every set starts a debounced search rather than an immediate one.
    /// </summary>
    public string SearchTerm
    {
        get => CurrentSettings.SearchTerm;
        set { CurrentSettings.SearchTerm = value; OnPropertyChanged(); TriggerDebouncedSearch(); }
    }

    public DateTime? FiltreDateFrom
    {
        get => CurrentSettings.FiltreDateFrom;
        set { CurrentSettings.FiltreDateFrom = value; OnPropertyChanged(); TriggerDebouncedSearch(); }
    }
    public DateTime? FiltreDateTo
    {
        get => CurrentSettings.FiltreDateTo;
        set { CurrentSettings.FiltreDateTo = value; OnPropertyChanged(); TriggerDebouncedSearch(); }
    }
    public bool ShowAutomatic
    {
        get => CurrentSettings.ShowAutomatic;
        set { CurrentSettings.ShowAutomatic = value; OnPropertyChanged(); TriggerDebouncedSearch(); }
    }
    public bool ShowManual
    {
        get => CurrentSettings.ShowManual;
        set { CurrentSettings.ShowManual = value; OnPropertyChanged(); TriggerDebouncedSearch(); }
    }

    #endregion

    /// <summary>
    /// Resets to the current calendar month: on 15 March, FiltreDateFrom becomes 1 March and
    /// FiltreDateTo is 1 April minus one day, 31 March, both at midnight. Each setter also starts a
    /// debounced search before base.EraseFilters runs.
    /// </summary>
    protected override void EraseFilters()
    {
        SearchTerm = string.Empty;
        IsEraseFiltersVisible = true;
        FiltreDateFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        FiltreDateTo = FiltreDateFrom.Value.AddMonths(1).AddDays(-1);
        ShowAutomatic = true;
        ShowManual = true;
        base.EraseFilters();
    }

    public ReglementListViewModel(
         IAppLogger logger,
         Fenvanex.Framework.Net.UI.WPF.Services.IDesktopUIService uiService,
         IERPService service,
         ILocalConfigService<ReglementListViewSettings> settingsService,
         ERPAccountStore accountStore)
        : base(logger, uiService, settingsService, service)
    {
        IsEraseFiltersVisible = true;
        _accountStore = accountStore;
    }

    /// <summary>
    /// The arguments are ignored; the sort always comes from the saved settings.
    /// </summary>
    protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
    {
        base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
    }

    /// <summary>
    /// Paging is restored from the saved size before the first search, so the first page already
    /// uses it.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        if (CurrentSettings.PageSize.HasValue)
            InitPaging(CurrentSettings.PageSize.Value);
        await SearchCommand.ExecuteAsync(null);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // nameof(PageSize) names the base property here; copying it keeps the saved page size in
        // step with the grid.
        if(e.PropertyName == nameof(PageSize))
        {
            CurrentSettings.PageSize = base.PageSize;
        }
    }

    protected override async Task<Fenvanex.Framework.Net.Core.Model.Service.BaseSearchResponse<ReglementToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {
        var request = BuildBaseRequest<ReglementSearchRequest>();
        request.SearchTerm = SearchTerm;
        // Company and client come from the account store on every search, not from the saved
        // filters, so a company change shows up at the next search.
        request.CompanyId = _accountStore.CurrentCompanyId;
        request.ClientId = _accountStore.CurrentClientId;
        request.DateFrom = FiltreDateFrom;
        request.DateTo = FiltreDateTo;
        request.ShowAutomatic = ShowAutomatic;
        request.ShowManual = ShowManual;

        var result = await _service.Reglement_SearchAsync(request, cancelToken);
        // Settings are saved before the result is checked, so the filters persist even when the
        // call fails; a rejected result gives null.
        SaveSettings();
        if (HandleApiResult(result))
        {
            return result.Data;
        }
        return null;
    }

    protected override void OnSearchCompleted(bool selectionRecovered)
    {
        base.OnSearchCompleted(selectionRecovered);
        // ListTotal is raised once the base has filled CurrentItems from the returned data; it
        // sums only the items currently held, not the whole result set.
        OnPropertyChanged(nameof(ListTotal));
    }

    #region OnSelectionChanged
    public override void OnSelectionChanged()
    {
        // Both commands depend on SelectedItem, so their CanExecute has to be re-read here.
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(SelectionTotal));
        OnPropertyChanged(nameof(SelectedItemsSummary));
    }
    #endregion

    #region EDIT
    private bool CanEdit() => SelectedItem != null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem == null) return;
        var entity = new BReglementToEdit { Id = SelectedItem.Id };
        // The entity carries only the Id; the container builds the edit view model and passes the
        // entity as an extra constructor argument.
        var editVm = ActivatorUtilities.CreateInstance<ReglementEditViewModel>(App.CurrentApp.Services, entity);
        UI.OpenWindow<ReglementEditView, object>(editVm, null, false,
            () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BReglementToEdit>()), null);
    }
    #endregion

    #region DELETE

    private bool CanDeleteSelection() => SelectedItem != null;

[RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        var item = SelectedItem;
        if (item == null) return;
        var ok = await UI.ConfirmAsync<ValidationDialogView>(
            $"Supprimer le règlement de {item.Amount:C2} du {item.DateReglement:d} ?",
            vm => { vm.IconValidationKey = "DeleteAlertOutline"; vm.LabelForValidation = "Supprimer !"; }
        );
        if (!ok) return;

        IsBusy = true;
        // The item captured before the confirmation is the one deleted, whatever the selection is
        // now.
        var result = await _service.Reglement_DeleteAsync(item.Id);
        IsBusy = false;
        // A null or failed result does nothing more; IsBusy has already been reset either way.
        if (result?.IsSuccess == true)
        {
            NotifySuccess("Règlement supprimé.");
            await SearchCommand.ExecuteAsync(null);
            // Sent after the local refresh so other recipients of the message reload too.
            WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BReglementToEdit>());
        }
    }
    #endregion

    /// <summary>
    /// OfType drops selected objects that are not ReglementToList; an empty selection sums to 0.
    /// </summary>
    public decimal SelectionTotal => SelectedItems.OfType<ReglementToList>().Sum(r => r.Amount);
    public decimal ListTotal => CurrentItems.Sum(r => r.Amount);

    public void Receive(EntityChangedMessage<BReglementToEdit> message)
    {
        // Execute is not awaited, so the message handler returns before the search ends.
        SearchCommand.Execute(null);
    }
}
