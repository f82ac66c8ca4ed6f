/*
 * Lists article stock levels per location, with filters for search text, location, alert-only,
 * active-only and article families. Each filter setter writes into CurrentSettings and starts a
 * debounced search. SearchCoreAsync builds an ArticleStockSearchRequest from those filters, calls
 * the service, then stores the checked family ids and saves the settings. InitializeAsync restores
 * the page size and loads locations and families before the first search, so restored selections
 * exist when that request is built. Commands open windows for stock adjustment, article editing
 * and family management, and reload data when those windows succeed.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;
using Mapster;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using CommunityToolkit.Mvvm.Messaging;
using System.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class ArticleStockStatusViewModel : ERPListViewModelBase<ArticleStockToList, ArticleStockStatusViewSettings>,
    IRecipient<EntityChangedMessage<BArticleToEdit>>
{
    /// <summary>
    /// Supplies the current company and user ids; when there is no company, the code sends 0 (or
    /// null for families).
    /// </summary>
    private readonly ERPAccountStore _accountStore;

    /// <summary>
    /// Holds only active locations and is replaced whole by LoadLocationsAsync.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StockLocationToList> _locations = new();

    /// <summary>
    /// Selectable family wrappers, rebuilt on each LoadFamiliesAsync; each wrapper's
    /// PropertyChanged is hooked to the debounced search.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ModelBaseToSelect<ArticleFamilyToList>> articleFamiliesToSelect;

    [ObservableProperty]
    private IEnumerable<ArticleFamilyToList> _articleFamilies;

    public override string Title => "État des stocks";
    public override string Subtitle => "Inventaire en temps réel par article et par dépôt";
    public override string IconKey => "PackageVariant";

    public static System.Windows.Media.Geometry ViewGeometry => ApplicationExtensions.GetGeometry("PackageVariant", true);

    // --- Wrappers vers CurrentSettings ---
    public string SearchTerm
    {
        // The value lives in CurrentSettings, so it is persisted with the view settings; the
        // change notification is raised by hand because there is no backing field.
        get => CurrentSettings.SearchTerm;
        set
        {
            CurrentSettings.SearchTerm = value;
            OnPropertyChanged(nameof(SearchTerm));
            // Each change, such as each keystroke, goes through the debounce rather than searching
            // at once.
            TriggerDebouncedSearch();
        }
    }

    public StockLocationToList? SelectedLocation
    {
        get => CurrentSettings.SelectedLocation;
        set
        {
            CurrentSettings.SelectedLocation = value;
            OnPropertyChanged(nameof(SelectedLocation));
            TriggerDebouncedSearch();
        }
    }

    public bool OnlyAlerts
    {
        get => CurrentSettings.OnlyAlerts;
        set
        {
            CurrentSettings.OnlyAlerts = value;
            OnPropertyChanged(nameof(OnlyAlerts));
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

    /// <summary>
    /// Each setter call and each family unchecking triggers a debounced search. Active-only resets
    /// to true, not false.
    /// </summary>
    protected override void EraseFilters()
    {
        SearchTerm = string.Empty;
        SelectedLocation = null;
        FilterOnlyActiveItems = true;
        foreach (var item in ArticleFamiliesToSelect)
        {
            item.IsSelected = false;
        }
        // The null-conditional calls tolerate settings without a stored family list.
        CurrentSettings?.SelectedFamiliesIds?.Clear();

        OnlyAlerts = false; // reset du filtre d'alertes
        base.EraseFilters();
    }

    public ArticleStockStatusViewModel(
        IAppLogger<ArticleStockStatusViewModel> logger,
        IDesktopUIService uiService,
        IERPService service,
        ILocalConfigService<ArticleStockStatusViewSettings> settingsService,
        ERPAccountStore accountStore
    ) : base(logger, uiService, settingsService, service)
    {
        // Shows the erase-filters button handled by the base class.
        IsEraseFiltersVisible = true;
        _accountStore = accountStore;
        // Created empty so EraseFilters and SearchCoreAsync can enumerate it before families are
        // loaded.
        ArticleFamiliesToSelect = new ObservableCollection<ModelBaseToSelect<ArticleFamilyToList>>();
    }

    /// <summary>
    /// Ignores the defaults passed in and always uses the memorized sort path and direction.
    /// </summary>
    protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
    {
        // ✅ Priorité : tri mémorisé
        base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Page size is only restored when one was stored earlier.
        if (CurrentSettings.PageSize.HasValue)
        {
            // ✅ Restauration directe de la taille de page
            InitPaging(CurrentSettings.PageSize.Value);
        }

        // Order matters: SearchCoreAsync overwrites SelectedFamiliesIds from the checked wrappers,
        // so searching before families load would store and save an empty list.
        await LoadLocationsAsync();
        await LoadFamiliesAsync();
        await SearchCommand.ExecuteAsync(null);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Mirrors PageSize into the settings; it is written to storage when SaveSettings next
        // runs, as in SearchCoreAsync.
        if (e.PropertyName == nameof(PageSize))
        {
            // Dès que tu changes le dropdown, on remet à jour ton settings
            CurrentSettings.PageSize = this.PageSize;
        }
    }

    private async Task LoadLocationsAsync()
    {
        // Captured before Locations is replaced, because reselection matches by Id against the new
        // instances. A stored location with Id 7 is reselected only if an active location with Id
        // 7 is returned; otherwise the selection becomes null.
        var currentSelectedLocation = CurrentSettings.SelectedLocation;
        int companyId = _accountStore.CurrentCompany?.Id ?? 0;

        var result = await _service.StockLocation_GetListAsync(companyId);
        // On failure or null data the previous Locations list is kept.
        if (HandleApiResult(result) && result.Data != null)
        {
            Locations = new ObservableCollection<StockLocationToList>(result.Data.Where(l => l.IsActive));

            if (currentSelectedLocation != null)
            {
                // Going through the property setter also triggers a debounced search.
                SelectedLocation = Locations.FirstOrDefault(o => o.Id == currentSelectedLocation.Id);
            }
        }
    }

    protected override async Task<BaseSearchResponse<ArticleStockToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {
        // 1. Construction de la requête
        var request = BuildBaseRequest<ArticleStockSearchRequest>();
        request.SearchTerm = SearchTerm;
        request.CompanyId = _accountStore.CurrentCompany?.Id ?? 0;
        request.StockLocationId = SelectedLocation?.Id;
        request.OnlyAlerts = OnlyAlerts;
        // Sending null instead of false means inactive items are not filtered out rather than
        // requested alone.
        request.IsActive = FilterOnlyActiveItems ? true : null;

        // Ids of checked families; an empty array when none is checked.
        request.ArticleFamilyIds = ArticleFamiliesToSelect?
                .Where(o => o.IsSelected)
                .Select(o => o.ItemToSelect.Id)
                .ToArray();

        // 2. Appel API
        var result = await _service.ArticleStock_SearchAsync(request);

        // 3. Sauvegarde des paramètres utilisateurs
        CurrentSettings.SelectedFamiliesIds = ArticleFamiliesToSelect?
             .Where(o => o.IsSelected)
             .Select(o => o.ItemToSelect.Id)
             .ToList();
        // Settings are saved before the result is checked, so they persist even when the API call
        // fails.
        SaveSettings();

        // 4. Retour vers le DataGrid
        return HandleApiResult(result) && result.Data is not null ? result.Data : null;
    }
    /// <summary>
    /// Both commands depend on a selected row, so their enabled state is refreshed here.
    /// </summary>
    public override void OnSelectionChanged()
    {
        AdjustStockCommand.NotifyCanExecuteChanged();
        EditCommand.NotifyCanExecuteChanged();
    }

    private bool CanAdjustStock() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanAdjustStock))]
    private void AdjustStock()
    {
        // Repeated guard for calls that bypass CanExecute.
        if (SelectedItem == null) return;

        // An adjustment movement, created already validated, whose destination is the selected
        // row's location and whose reference carries today's date as yyyyMMdd.
        BStockMovementToEdit model = new BStockMovementToEdit
        {
            CompanyId = _accountStore.CurrentCompany?.Id ?? 0,
            MovementType = StockMovementType.Adjustment,
            Status = StockMovementStatus.Validated,
            DestinationLocationId = SelectedItem.StockLocationId,
            CreatedByUserId = _accountStore.CurrentUser?.Id,
            Reference = $"AJUSTEMENT-{DateTime.Today:yyyyMMdd}",
            Lines = new ObservableCollection<BStockMovementLineToEdit>()
        };

        // Pré-remplissage de la ligne d'ajustement
        var line = new BStockMovementLineToEdit
        {
            ArticleId = SelectedItem.ArticleId,
            ArticleCaption = SelectedItem.ArticleCaption,
            ArticleCode = SelectedItem.ArticleCode,       
            QuantityOrdered = SelectedItem.Quantity
        };

        // A single line prefilled with the row's current quantity; the same quantity is also
        // passed to the view model as its own argument.
        model.Lines.Add(line);

        // On passe la quantité actuelle au ViewModel
        var vm = ActivatorUtilities.CreateInstance<StockAdjustmentViewModel>(App.CurrentApp.Services, model, SelectedItem.Quantity);

        // On success the grid is searched again so the adjusted quantity shows.
        UI.OpenWindow<StockAdjustmentView, object>(vm, onSuccess: async () =>
        {
            NotifySuccess("Ajustement de stock enregistré.");
            await SearchCommand.ExecuteAsync(null);
        });
    }

    private bool CanEdit() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem is not null)
        {
            // Only the article Id is set.
            BArticleToEdit model = new BArticleToEdit { Id = SelectedItem.ArticleId };

            var vm = ActivatorUtilities.CreateInstance<ArticleEditViewModel>(App.CurrentApp.Services, model);
            UI.OpenWindow<ArticleEditView, object>(vm, onSuccess: () =>
            {
                // Broadcast so any recipient, this class's Receive included, refreshes its data.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BArticleToEdit>());
            });
        }
    }

    /// <summary>
    /// Runs the search command without awaiting it.
    /// </summary>
    public void Receive(EntityChangedMessage<BArticleToEdit> message)
    {
        SearchCommand.Execute(null);
    }

    private async Task LoadFamiliesAsync()
    {
        // Checks IsSuccess directly rather than through HandleApiResult, and passes the company id
        // as nullable.
        var result = await _service.ArticleFamily_SearchAsync(_accountStore.CurrentCompany?.Id); if (result.IsSuccess && result.Data != null)
        {
            // A new collection sorted by caption; checked state is restored from the ids stored by
            // the last search.
            ArticleFamiliesToSelect = new ObservableCollection<ModelBaseToSelect<ArticleFamilyToList>>();
            foreach (var item in result.Data.OrderBy(o => o.Caption))
            {
                ModelBaseToSelect<ArticleFamilyToList> addedArticleFamily = new(item);
                // IsSelected is set before the handler is attached, so restoring a selection does
                // not start a search.
                if (CurrentSettings?.SelectedFamiliesIds?.Any(o => o == addedArticleFamily.ItemToSelect.Id) == true)
                {
                    addedArticleFamily.IsSelected = true;
                }
                ArticleFamiliesToSelect.Add(addedArticleFamily);

                addedArticleFamily.PropertyChanged += AddedArticleFamily_PropertyChanged;
            }
        }
    }

    /// <summary>
    /// Any property change on a family wrapper, in practice checking or unchecking, reruns the
    /// debounced search.
    /// </summary>
    private void AddedArticleFamily_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        TriggerDebouncedSearch();
    }

    #region Familles
    [RelayCommand]
    private void AddFamily()
    {
        // A new family tied to the current company.
        BArticleFamilyToEdit item = new BArticleFamilyToEdit
        {
            CompanyId = _accountStore.CurrentCompany?.Id
        };
        ArticleFamilleEditViewModel vm = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(App.CurrentApp.Services, item);
        UI.OpenWindow<ArticleFamilleEditView, object>(vm, onSuccess: async () =>
        {
            // Reloading rebuilds the wrappers, so checks made since the last search are not kept.
            await LoadFamiliesAsync();
        });
    }

    [RelayCommand]
    private void EditFamily()
    {
        // A lazy query, enumerated once to count and again by First.
        var selectedFamilies = ArticleFamiliesToSelect.Where(o => o.IsSelected);
        // Editing needs exactly one checked family; zero or several show a warning.
        if (selectedFamilies.Count() != 1)
        {
            NotifyWarning("Veuillez sélectionner une seule famille à modifier.");
            return;
        }

        ArticleFamilyToList? familyToEdit = selectedFamilies.First()?.ItemToSelect;
        if (familyToEdit is not null)
        {
            BArticleFamilyToEdit item = new BArticleFamilyToEdit
            {
                Id = familyToEdit.Id
            };

            ArticleFamilleEditViewModel vm = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(App.CurrentApp.Services, item);
            UI.OpenWindow<ArticleFamilleEditView, object>(vm, onSuccess: async () =>
            {
                await LoadFamiliesAsync();
                // Notifies other listeners; this class only receives article messages.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BArticleFamilyToEdit>());
            });
        }
    }

    [RelayCommand]
    private async Task DeleteFamilyAsync()
    {
        var selectedFamilies = ArticleFamiliesToSelect.Where(o => o.IsSelected);
        // Same one-family rule as EditFamily.
        if (selectedFamilies.Count() != 1)
        {
            NotifyWarning("Veuillez sélectionner une seule famille à supprimer.");
            return;
        }

        ArticleFamilyToList? family = selectedFamilies.First()?.ItemToSelect;
        if (family is not null)
        {
            // Asks for confirmation in a dialog with a delete icon and label; declining does
            // nothing.
            if (await UI.ConfirmAsync<ValidationDialogView>($"Supprimer la famille '{family.Caption}' ?", vm =>
            {
                vm.IconValidationKey = "DeleteAlertOutline";
                vm.LabelForValidation = "Supprimer !";
            }))
            {
                var result = await _service.ArticleFamily_DeleteAsync(family.Id);
                if (result?.IsSuccess == true)
                {
                    // Any result other than Deleted is reported as the family being in use by
                    // articles.
                    if (result.Data == DeleteResult.Deleted)
                    {
                        NotifySuccess($"Famille supprimée.");
                        await LoadFamiliesAsync();
                    }
                    else
                    {
                        NotifyError($"Impossible de supprimer cette famille : elle est utilisée par des articles.");
                    }
                }
            }
        }
    }

    #endregion
}
