/*
 * Dialog list for picking one article. SearchCoreAsync builds the request from the base paging and
 * sort settings, the current company, the active-only toggle and the selected family ids. Toggling
 * FilterOnlyActiveItems starts a debounced search, while any change to SelectedFamilies runs the
 * search command at once. Initialization loads the family list before the first search. SelectItem
 * stores the chosen article in Result and closes, and Cancel closes without touching Result.
 */
using System.Collections.Specialized;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class ArticleSelectViewModel : ERPListViewModelBase<ArticleToList, DesktopViewSettings>, HandyControl.Tools.Extension.IDialogResultable<ArticleToList>
{
    public ArticleToList? Result { get; set; }
    public Action CloseAction { get; set; } = () => { };

    private readonly ERPAccountStore _accountStore;

    private bool filterOnlyActiveItems = true;
    public bool FilterOnlyActiveItems
    {
        get => filterOnlyActiveItems;
        // There is no equality check, so setting the same value still raises the change and
        // schedules a search.
        set
        {
            filterOnlyActiveItems = value;
            OnPropertyChanged(nameof(FilterOnlyActiveItems));
            TriggerDebouncedSearch();
        }
    }

    [ObservableProperty]
    private IEnumerable<ArticleFamilyToList>? _articleFamilies;

    [ObservableProperty]
    private ObservableCollection<ArticleFamilyToList> selectedFamilies = new();

    public ArticleSelectViewModel(
        IAppLogger logger,
        ERPAccountStore accountStore,
        IDesktopUIService uiService,
        IERPService service,
        Fenvanex.Framework.Net.UI.WPF.Configuration.ILocalConfigService<DesktopViewSettings> settingsService)
        : base(logger, uiService, settingsService, service)
    {
        Title = "Sélection d'un article";
        _accountStore = accountStore;

        SelectedDirectoryItem = null;
        // CodeArticle is used only when no sort column is set yet.
        if (string.IsNullOrEmpty(SortMemberPath))
            SortMemberPath = "CodeArticle";

        // Each add, remove or clear on the selection reruns the search.
        SelectedFamilies.CollectionChanged += SelectedFamilies_CollectionChanged;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadFamiliesAsync();
        await SearchCommand.ExecuteAsync(null);
    }

    protected override async Task<BaseSearchResponse<ArticleToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {
        ArticleSearchRequest request = BuildBaseRequest<ArticleSearchRequest>();
        request.CompanyId = _accountStore.CurrentCompanyId;
        // Sends true when the toggle is on and null otherwise.
        request.IsActive = FilterOnlyActiveItems ? true : null;

        // Add Family filter
        request.ArticleFamilyIds = SelectedFamilies?.Select(o => o.Id).ToArray();

        var result = await _service.Article_SearchAsync(request, cancelToken);

        // A failed call yields null for the base list to handle.
        if (HandleApiResult(result))
            return result.Data;

        return null;
    }

    private async Task LoadFamiliesAsync()
    {
        // Remember currently selected family IDs to restore after reload
        var currentSelectedIds = SelectedFamilies.Select(f => f.Id).ToList();

        var result = await _service.ArticleFamily_SearchAsync(_accountStore.CurrentCompany?.Id);
        // On failure, both the family list and the current selection stay as they were.
        if (result.IsSuccess)
        {
            ArticleFamilies = result.Data;

            // Restore selection with new instances
            var newSelection = ArticleFamilies?.Where(f => currentSelectedIds.Contains(f.Id)).ToList();
            // The handler is detached so Clear and each Add do not start a search apiece.
            // Restoring the selection therefore triggers no search.
            SelectedFamilies.CollectionChanged -= SelectedFamilies_CollectionChanged;
            SelectedFamilies.Clear();
            if (newSelection != null)
            {
                foreach (var item in newSelection)
                    SelectedFamilies.Add(item);
            }
            SelectedFamilies.CollectionChanged += SelectedFamilies_CollectionChanged;
        }
    }

    private void SelectedFamilies_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The event handler is synchronous, so the command is started without being awaited.
        SearchCommand.Execute(null);
    }

    [RelayCommand]
    private void SelectItem(ArticleToList? article)
    {
        // A null parameter falls back to the list's current SelectedItem. When both are null,
        // nothing is set and the dialog stays open.
        var target = article ?? SelectedItem;
        if (target != null)
        {
            Result = target;
            CloseAction.Invoke();
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closes without assigning Result.
        CloseAction.Invoke();
    }

    /// <summary>
    /// Selection changes do nothing here. An article is chosen only through SelectItem.
    /// </summary>
    public override void OnSelectionChanged() { }
}
