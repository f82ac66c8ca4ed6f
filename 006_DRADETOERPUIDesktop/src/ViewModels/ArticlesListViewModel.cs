/*
 * Drives an article catalogue list whose filters (search term, active-only flag, page size, sort
 * and checked family ids) live in a persisted settings object, so they come back the next time the
 * view opens. Startup applies the saved paging, loads the families with their saved checkboxes
 * restored, then runs the first search. Editing the term, toggling the flag or checking a family
 * each trigger a debounced search. SearchCoreAsync builds the request from those values and saves
 * the settings after every call. Article and family edits report back through change messages,
 * which this class answers by reloading families and re-running the search.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class ArticlesListViewModel
    : ERPListViewModelBase<ArticleToList, ArticlesListViewSettings>,
      IRecipient<EntityChangedMessage<BArticleToEdit>>,
      IRecipient<EntityChangedMessage<BArticleFamilyToEdit>>
{
    public static readonly string ViewTitle = "Articles";

    public static readonly string ViewSubtitle = "Catalogue des articles";

    /// <summary>
    /// Supplies the current company id that scopes both searches and new entities; when no company
    /// is set, CompanyId is sent as null.
    /// </summary>
    private readonly ERPAccountStore _accountStore;

    /// <summary>
    /// Checkbox list of families shown beside the grid. LoadFamiliesAsync replaces the whole
    /// collection, so handlers are attached to each new item rather than to the collection.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ModelBaseToSelect<ArticleFamilyToList>> articleFamiliesToSelect;

    /// <summary>
    /// Resets go through the SearchTerm and FilterOnlyActiveItems setters, and each IsSelected
    /// change reaches AddedArticleFamily_PropertyChanged, so one reset fires several debounce
    /// requests. The saved ids are cleared too, so a family reload does not check them again.
    /// </summary>
    protected override void EraseFilters()
    {
        SearchTerm = string.Empty;
        FilterOnlyActiveItems = true;
        foreach (var item in ArticleFamiliesToSelect)
        {
            item.IsSelected = false;
        }
        CurrentSettings?.SelectedFamiliesIds?.Clear();
        base.EraseFilters();
    }

    public ArticlesListViewModel(
        IAppLogger logger,
        IDesktopUIService uiService,
        IERPService service,
        ILocalConfigService<ArticlesListViewSettings> settingsService,
        ERPAccountStore accountStore)
        : base(logger, uiService, settingsService, service)
    {
        IsEraseFiltersVisible = true;
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = "TagOutline";
        _accountStore = accountStore;
        // Only a starting value; InitSort replaces it with the sort saved in the settings.
        SortMemberPath = "DescomClear";
        ArticleFamiliesToSelect = [];
    }

    /// <summary>
    /// Ignores the defaults passed in and always uses the saved sort path and direction.
    /// </summary>
    protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
    {
        base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Paging is changed only when a page size was saved; otherwise the base paging is kept.
        if (CurrentSettings.PageSize.HasValue)
        {
            InitPaging(CurrentSettings.PageSize.Value);
        }
        // Families load before the first search so that restored checkboxes are included in its
        // ArticleFamilyIds.
        await LoadFamiliesAsync();
        await SearchCommand.ExecuteAsync(null);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Copies every page size change into the settings, which are written to storage by the
        // next SaveSettings call after a search.
        if (e.PropertyName == nameof(PageSize))
        {
            CurrentSettings.PageSize = PageSize;
        }
    }

    /// <summary>
    /// Stored directly in the settings object rather than in a backing field, so the value persists
    /// with the other filters.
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

    protected override async Task<BaseSearchResponse<ArticleToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {
        var request = BuildBaseRequest<ArticleSearchRequest>();
        // AlphaGroup is always cleared, so letter grouping never narrows this search.
        request.AlphaGroup = null;
        request.SearchTerm = SearchTerm;
        request.CompanyId = _accountStore.CurrentCompany?.Id;
        // With no family checked, this is an empty array rather than null.
        request.ArticleFamilyIds = ArticleFamiliesToSelect?.Where(o => o.IsSelected)?.Select(o => o.ItemToSelect.Id).ToArray();
        // IsActive is either true or null, never false. With the flag off, null applies no
        // activity filter, so active and inactive articles are both listed.
        request.IsActive = FilterOnlyActiveItems ? true : null;
        
        var result = await _service.Article_SearchAsync(request, cancelToken);
        // The checked ids are saved after the service call, whether or not it succeeded, so the
        // selection is restored on the next load.
        CurrentSettings.SelectedFamiliesIds = ArticleFamiliesToSelect?.Where(o => o.IsSelected)?.Select(o => o.ItemToSelect.Id).ToList();
        SaveSettings();
        
        // HandleApiResult decides whether the call succeeded; on failure null is returned instead
        // of a page of rows.
        if (HandleApiResult(result))
            return result.Data;
        return null;
    }

    /// <summary>
    /// Edit, duplicate and delete depend only on SelectedItem, so their CanExecute state is
    /// refreshed when the selection changes.
    /// </summary>
    public override void OnSelectionChanged()
    {
        EditCommand.NotifyCanExecuteChanged();
        DuplicateCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
        DuplicateCommand.NotifyCanExecuteChanged();
    }

    private async Task LoadFamiliesAsync()
    {
        var result = await _service.ArticleFamily_SearchAsync(_accountStore.CurrentCompany?.Id);
        // When the call fails or returns no data, the current list is left unchanged.
        if (result.IsSuccess && result.Data != null)
        {
            ArticleFamiliesToSelect = [];
            foreach (var item in result.Data.OrderBy(o => o.Caption))
            {
                bool isSelected = false;
                var addedArticleFamily = new ModelBaseToSelect<ArticleFamilyToList>(item, isSelected);
                // The saved selection is restored before the handler is attached, so restoring
                // checkboxes does not start a search.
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
    /// Any property change on a family item, including its checkbox, schedules a debounced search.
    /// </summary>
    private void AddedArticleFamily_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        TriggerDebouncedSearch();
    }

    [RelayCommand]
    private void AddFamily()
    {
        var entityToEdit = new BArticleFamilyToEdit { CompanyId = _accountStore.CurrentCompany?.Id };
        var viewModel = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(App.CurrentApp.Services, entityToEdit);
        // The callback given to OpenWindow reloads the families so that a newly added one shows up
        // in the list.
        UI.OpenWindow<ArticleFamilleEditView, object?>(viewModel, null, false, async void () => await LoadFamiliesAsync());
    }

    [RelayCommand]
    private void EditFamily()
    {
        // The query is enumerated again by Count and First. Exactly one checked family is
        // required; zero or two or more only show a warning.
        var selected = ArticleFamiliesToSelect.Where(o => o.IsSelected);
        if (selected.Count() != 1)
        {
            NotifyWarning("Veuillez sélectionner une seule famille à modifier.");
            return;
        }
        var family = selected.First()?.ItemToSelect;
        if (family != null)
        {
            var entityToEdit = new BArticleFamilyToEdit { Id = family.Id };
            var viewModel = ActivatorUtilities.CreateInstance<ArticleFamilleEditViewModel>(App.CurrentApp.Services, entityToEdit);
            UI.OpenWindow<ArticleFamilleEditView, object?>(viewModel, null, false, async void () =>
            {
                await LoadFamiliesAsync();
                // Besides reloading, a family change message is broadcast. Receive answers it by
                // reloading families and searching, since the article rows may display family
                // data.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BArticleFamilyToEdit>());
            });
        }
    }

    [RelayCommand]
    private async Task DeleteFamilyAsync()
    {
        var selected = ArticleFamiliesToSelect.Where(o => o.IsSelected);
        if (selected.Count() != 1)
        {
            NotifyWarning("Veuillez sélectionner une seule famille à supprimer.");
            return;
        }
        var family = selected.First()?.ItemToSelect;
        if (family != null)
        {
            bool result = await UI.ConfirmAsync<ValidationDialogView>($"Supprimer la famille '{family.Caption}' ?", vm =>
            {
                vm.IconValidationKey = "DeleteAlertOutline";
                vm.LabelForValidation = "Supprimer !";
            });
            if (result)
            {
                var addResult = await _service.ArticleFamily_DeleteAsync(family.Id);
                if (addResult?.IsSuccess == true)
                {
                    // Only DeleteResult.Deleted reloads the list; any other result is reported as
                    // the family being in use. A failed or null service response shows no message
                    // here.
                    switch (addResult.Data)
                    {
                        case DeleteResult.Deleted:
                            NotifySuccess("Famille supprimée.");
                            await LoadFamiliesAsync();
                            break;
                        default:
                            NotifyError("Impossible de supprimer cette famille : elle est utilisée par des articles.");
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enabled whenever a service was injected.
    /// </summary>
    private bool CanAdd() => _service is not null;

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        var entityToEdit = new BArticleToEdit { CompanyId = _accountStore.CurrentCompany?.Id };
        var viewModel = ActivatorUtilities.CreateInstance<ArticleEditViewModel>(App.CurrentApp.Services, entityToEdit);
        // Refreshes by broadcasting a change message instead of searching directly, so other
        // recipients of that message can update as well.
        UI.OpenWindow<ArticleEditView, object?>(viewModel, null, false, () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BArticleToEdit>()));
    }

    private bool CanEdit() => SelectedItem != null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem != null)
        {
            var entityToEdit = new BArticleToEdit { Id = SelectedItem.Id };
            var viewModel = ActivatorUtilities.CreateInstance<ArticleEditViewModel>(App.CurrentApp.Services, entityToEdit);
            UI.OpenWindow<ArticleEditView, object?>(viewModel, null, false, () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BArticleToEdit>()));
        }
    }

    private bool CanDuplicate() => SelectedItem != null;

    [RelayCommand(CanExecute = nameof(CanDuplicate))]
    private void Duplicate()
    {
        // CanDuplicate keeps this command disabled while nothing is selected.
        var entityToEdit = new BArticleToEdit { Id = SelectedItem.Id };
        var viewModel = ActivatorUtilities.CreateInstance<ArticleEditViewModel>(App.CurrentApp.Services, entityToEdit);
        viewModel.SetDuplicateMode();
        // The duplicate window refreshes this list by running the search directly; unlike Add and
        // Edit, it broadcasts no change message.
        UI.OpenWindow<ArticleEditView, object?>(viewModel, null, false, () => SearchCommand.Execute(null));
    }

    private bool CanDeleteSelection() => SelectedItem != null;

    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        // Held in a local so the article confirmed in the dialog is the one deleted, even if the
        // selection changes while the dialog is open.
        var item = SelectedItem;
        if (item != null)
        {
            bool result = await UI.ConfirmAsync<ValidationDialogView>($"Supprimer l'article '{item.DescomClear}' ?", vm =>
            {
                vm.IconValidationKey = "DeleteAlertOutline";
                vm.LabelForValidation = "Supprimer !";
            });
            if (result)
            {
                IsBusy = true;
                var addResult = await _service.Article_DeleteAsync(item.Id);
                IsBusy = false;
                if (addResult?.IsSuccess == true)
                {
                    // Deleted and Deactivated both refresh the list, because a deactivated article
                    // can drop out when only active items are shown. Any other result means the
                    // article is referenced.
                    switch (addResult.Data)
                    {
                        case DeleteResult.Deleted:
                            NotifySuccess("Article supprimé.");
                            await SearchCommand.ExecuteAsync(null);
                            break;
                        case DeleteResult.Deactivated:
                            NotifySuccess("Article désactivé.");
                            await SearchCommand.ExecuteAsync(null);
                            break;
                        default:
                            NotifyError("Impossible de supprimer cet article : il est référencé.");
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Always enabled; the export dialog is independent of the current selection and filters.
    /// </summary>
    private bool CanExportCsv() => true;

    [RelayCommand(CanExecute = nameof(CanExportCsv))]
    private async Task ExportCsv()
    {
        var viewModel = ActivatorUtilities.CreateInstance<ArticleExportDialogViewModel>(App.CurrentApp.Services);
        await UI.ShowDialogAsync<ArticleExportDialogView, object?>(viewModel);
    }

    /// <summary>
    /// Re-runs the current search with the saved filters so that added or edited articles appear.
    /// </summary>
    public async void Receive(EntityChangedMessage<BArticleToEdit> message)
    {
        await SearchCommand.ExecuteAsync(null);
    }

    public async void Receive(EntityChangedMessage<BArticleFamilyToEdit> message)
    {
        // Families reload first so the search reads checkboxes from the refreshed list.
        await LoadFamiliesAsync();
        await SearchCommand.ExecuteAsync(null);
    }
}
