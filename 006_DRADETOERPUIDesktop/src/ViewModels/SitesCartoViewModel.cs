/*
 * View model for a map page that lists sites near a central point. It geocodes a typed address, or
 * the current company's address when none is typed, into latitude and longitude. It then searches
 * for sites within a chosen radius, filtered by intervention category. On start,
 * InitializeDefaultState loads the saved address and InitializeAsync geocodes it. Each geocode
 * ends by running SearchCommand, which calls SearchCoreAsync. Filter and radius changes re-run the
 * search, address changes re-geocode, and site edit windows broadcast EntityChangedMessage on
 * close so Receive refreshes the list.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class SitesCartoViewModel :
        ERPListViewModelBase<SiteNearbyResultToList, SitesCartoViewSettings>,
        IRecipient<EntityChangedMessage<BSiteToEdit>>
{
    /// <summary>
    /// Supplies the company id sent with each search and the company address used when no central
    /// address is set.
    /// </summary>
    private readonly ERPAccountStore _accountStore;

    /// <summary>
    /// Setting this runs OnCentralPointAddressChanged, which copies the value into settings and
    /// starts a new geocode.
    /// </summary>
    [ObservableProperty]
    private string? _centralPointAddress;

    /// <summary>
    /// Filter to show only unplanned interventions.
    /// </summary>
    [ObservableProperty]
    public partial bool FilterUplannedInterventionsOnly { get; set; }

    /// <summary>
    /// Written only by a successful geocode; SearchCoreAsync returns null until both coordinates
    /// have values.
    /// </summary>
    [ObservableProperty]
    private double? centralPointLatitude;

    [ObservableProperty]
    private double? centralPointLongitude;

    #region Properties    

    [ObservableProperty]
    private bool? filterInterventionsCloches = true;

    [ObservableProperty]
    private bool? filterInterventionsParatonnerres = true;

    [ObservableProperty]
    private bool? filterDepannages = true;

    [ObservableProperty]
    private bool? filterTravaux = true;

    [ObservableProperty]
    private bool? filterAutres = true;

    /// <summary>
    /// Null means no radius limit, which is the RadiusIsAll state; every change re-runs the search
    /// through OnNearbyRadiusKmChanged.
    /// </summary>
    [ObservableProperty]
    private double? _nearbyRadiusKm = 10; // Default 10km

    /// <summary>
    /// The RadiusIs properties adapt the radius to radio buttons. Setters ignore false, so
    /// unchecking one button never clears the radius. Getters need an exact match, so a radius of
    /// 15 leaves every one of them false.
    /// </summary>
    public bool RadiusIs5
    {
        get => NearbyRadiusKm == 5;
        set { if (value) NearbyRadiusKm = 5; }
    }

    public bool RadiusIs10
    {
        get => NearbyRadiusKm == 10;
        set { if (value) NearbyRadiusKm = 10; }
    }

    public bool RadiusIs20
    {
        get => NearbyRadiusKm == 20;
        set { if (value) NearbyRadiusKm = 20; }
    }

    public bool RadiusIs50
    {
        get => NearbyRadiusKm == 50;
        set { if (value) NearbyRadiusKm = 50; }
    }

    public bool RadiusIs100
    {
        get => NearbyRadiusKm == 100;
        set { if (value) NearbyRadiusKm = 100; }
    }

    public bool RadiusIs200
    {
        get => NearbyRadiusKm == 200;
        set { if (value) NearbyRadiusKm = 200; }
    }

    public bool RadiusIsAll
    {
        // True only when the radius is null, meaning the search is unbounded.
        get => NearbyRadiusKm == null;
        set { if (value) NearbyRadiusKm = null; }
    }

    /// <summary>
    /// Erases filters and resets the central point address
    /// </summary>
    protected override void EraseFilters()
    {
        // Clearing the address triggers its change handler, which re-geocodes from the company
        // address, because an empty string falls through to that branch.
        CentralPointAddress = string.Empty;
        base.EraseFilters();
    }
    #endregion

    public static readonly string ViewTitle = "Cartographie";
    public static readonly string ViewSubtitle = "Cartographie des sites";
    public SitesCartoViewModel(IAppLogger<SitesCartoViewModel> logger,
                               IDesktopUIService uIService,
                               IERPService service,
                               ILocalConfigService<SitesCartoViewSettings> settingsService,
                               ERPAccountStore accountStore) : base(logger, uIService, settingsService, service)
    {
        IsEraseFiltersVisible = true;
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = "MapMarkerCheckOutline";
        _accountStore = accountStore;
        // int.MaxValue as page size puts every nearby site in a single page.
        PageSize = int.MaxValue; // No pagination for sites
    }

    protected override void InitializeDefaultState()
    {
        base.InitializeDefaultState();
        // Writing the backing field skips OnCentralPointAddressChanged, so no geocode starts here;
        // InitializeAsync performs it after the base setup.
        _centralPointAddress = CurrentSettings?.CentralPointAddress;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Runs after base initialization so the settings and service are ready; this geocode also
        // triggers the first search.
        await GeocodeCentralPointAsync();
    }

    protected override async Task<BaseSearchResponse<SiteNearbyResultToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {
        // Without a company or both coordinates there is nothing to centre on, so no request is
        // sent.
        if (_accountStore?.CurrentCompanyId == null || !CentralPointLatitude.HasValue || !CentralPointLongitude.HasValue)
            return null;

        var request = new SiteGetNearbyFromCoordinatesRequest
        {
            CompanyId = _accountStore.CurrentCompanyId.Value,
            Latitude = CentralPointLatitude.Value,
            Longitude = CentralPointLongitude.Value,
            RadiusInKm = NearbyRadiusKm,
            PageSize = int.MaxValue, // No pagination restriction
            FilterInterventionsCloches = FilterInterventionsCloches,
            FilterInterventionsParatonnerres = FilterInterventionsParatonnerres,
            FilterDepannages = FilterDepannages,
            FilterTravaux = FilterTravaux,
            FilterAutres = FilterAutres,
            UnplannedInterventionsOnly = FilterUplannedInterventionsOnly
        };

        var result = await _service.Sites_GetNearbyFromCoordinatesAsync(request, default);
        // Data is returned only when HandleApiResult accepts the result; otherwise the search
        // yields null.
        if (HandleApiResult(result))
        {
            return result.Data;
        }
        return null;
    }

    /// <summary>
    /// Returns true if coordinates are available
    /// </summary>
    public bool HasCoordinates => CentralPointLatitude.HasValue && CentralPointLongitude.HasValue;

    /// <summary>
    /// Returns the current center address or falls back to the company name.
    /// </summary>
    public string CentralPointName => CentralPointAddress ?? (_accountStore?.CurrentCompany?.CompanyName);

    /// <summary>
    /// Copies the address into settings explicitly, then geocodes; settings are saved only if
    /// geocoding succeeds.
    /// </summary>
    [RelayCommand]
    private async Task RefreshCentralPointAsync()
    {
        if (CurrentSettings != null)
        {
            CurrentSettings.CentralPointAddress = CentralPointAddress;
        }
        await GeocodeCentralPointAsync();
    }

    private async Task GeocodeCentralPointAsync()
    {
        string address = "";
        // Passed to Adresse_GeocodeAsync alongside the address text.
        string type = "address";

        if (!string.IsNullOrEmpty(CentralPointAddress))
        {
            address = CentralPointAddress;
        }
        else
        {
            var company = _accountStore?.CurrentCompany;
            // With no address and no company the method returns early, so no search runs either.
            if (company == null) return;
            // Joins the company's street, postal code and town with spaces into one geocodable
            // line.
            address = $"{company.Adresse} {company.CodePostal} {company.Ville}";
        }

        IsBusy = true;
        try
        {
            var result = await _service.Adresse_GeocodeAsync(address, type);
            // On an unsuccessful or empty result the previous coordinates stay in place.
            if (result != null && result.IsSuccess && result.Data != null)
            {
                CentralPointLatitude = result.Data.Latitude;
                CentralPointLongitude = result.Data.Longitude;

                // Persist the new location to settings
                _settingsService.Save(GetType().Name, CurrentSettings);

                // HasCoordinates is a computed property with no generated notification, so
                // bindings are told here.
                OnPropertyChanged(nameof(HasCoordinates));
            }
        }
        catch (Exception ex)
        {
            // A thrown geocoding error becomes a user notification instead of escaping to the
            // caller.
            NotifyError($"Erreur lors du géocodage : {ex.Message}");
        }
        finally
        {
            IsBusy = false;
        }
        // Sits outside the try block, so the search runs even after a failed geocode, using
        // whatever coordinates are already set.
        await SearchCommand.ExecuteAsync(null);
    }


    #region Commands

    /// <summary>
    /// Add, Edit and Delete depend on SelectedItem, so their enabled state is re-evaluated on each
    /// selection change.
    /// </summary>
    public override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        AddCommand.NotifyCanExecuteChanged();
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
    }

    private bool CanDeleteSelection() => SelectedItem != null;


    private bool CanAdd() => _service != null;
    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        var itemToEdit = new BSiteToEdit
        {
            IsActive = true
        };
        // ActivatorUtilities resolves the constructor's services from the app container and passes
        // the new site, created active, as the extra argument.
        var viewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, itemToEdit);
        // Closing the edit window broadcasts EntityChangedMessage, which Receive handles by
        // re-running the search.
        UI.OpenWindow<SiteEditView, object?>(viewModel, onClosed: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>()));
    }

    /// <summary>
    /// Attaches dropped files to the selected site by opening the file-add window; empty drops are
    /// ignored.
    /// </summary>
    public void AddFilesDropped(string[] filePaths)
    {
        if (filePaths == null || filePaths.Length == 0) return;
        if (SelectedItem == null)
        {
            NotifyWarning("Veuillez sélectionner un site avant de déposer un fichier.");
            return;
        }

        var fileToAdd = new BERPAppFileToEdit();
        var viewModel = ActivatorUtilities.CreateInstance<FileAddViewModel>(App.CurrentApp.Services,
            DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Site, SelectedItem.Id, fileToAdd);

        // Multiple-file mode is switched on only when more than one path was dropped.
        viewModel.IsMultipleFile = filePaths.Length > 1;
        // Cleared first so the list holds exactly the dropped paths, each with its own fresh
        // BERPAppFileToEdit.
        viewModel.FilesToAdd.Clear();
        foreach (var path in filePaths)
        {
            viewModel.FilesToAdd.Add(new FileAddViewModel.FileToAdd
            {
                SelectedFilePath = path,
                ItemToEdit = new BERPAppFileToEdit()
            });
        }

        // The close callback does nothing, so adding files does not refresh the site list.
        UI.OpenWindow<FileAddView, object?>(viewModel, onClosed: () => { });
    }

    private bool CanEdit() => SelectedItem != null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem != null)
        {
            // Only the Id is set; the edit view model receives this partial object for the
            // existing site.
            var itemToEdit = new BSiteToEdit { Id = SelectedItem.Id };
            var viewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, itemToEdit);
            UI.OpenWindow<SiteEditView, object?>(viewModel, onClosed: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>()));
        }
    }

    /// <summary>
    /// Runs the search synchronously through the command whenever any site edit window closes.
    /// </summary>
    public void Receive(EntityChangedMessage<BSiteToEdit> message) => SearchCommand.Execute(null);

    private bool CanShowSite(SiteNearbyResultToList? site) => site != null;

    /// <summary>
    /// Takes the site as a command parameter rather than using SelectedItem, so the view can open
    /// any site it passes in.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanShowSite))]
    private void ShowSite(SiteNearbyResultToList? site)
    {
        if (site != null)
        {
            var itemToEdit = new BSiteToEdit { Id = site.Id };
            var viewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, itemToEdit);
            UI.OpenWindow<SiteEditView, object?>(viewModel, onClosed: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>()));
        }
    }

    #endregion

    #region Triggers
    /// <summary>
    /// Each filter change starts a search and discards the returned task, so the setter does not
    /// wait for the results.
    /// </summary>
    partial void OnFilterInterventionsClochesChanged(bool? value) => SearchCommand.ExecuteAsync(null);

    partial void OnFilterInterventionsParatonnerresChanged(bool? value) => SearchCommand.ExecuteAsync(null);

    partial void OnFilterDepannagesChanged(bool? value) => SearchCommand.ExecuteAsync(null);

    partial void OnFilterTravauxChanged(bool? value) => SearchCommand.ExecuteAsync(null);

    partial void OnFilterAutresChanged(bool? value) => SearchCommand.ExecuteAsync(null);

    partial void OnNearbyRadiusKmChanged(double? value) => SearchCommand.ExecuteAsync(null);

    partial void OnCentralPointAddressChanged(string? value)
    {
        if (CurrentSettings != null)
        {
            // The address is stored in settings here, but the settings are written to disk only
            // after a successful geocode.
            CurrentSettings.CentralPointAddress = value;
        }

        // Geocode automatically when the address changes
        if (_service != null && _accountStore != null)
        {
            // Geocoding is started without awaiting; that geocode then triggers a new search.
            _ = GeocodeCentralPointAsync();
        }
    }

    /// <summary>
    /// Toggling the unplanned-only filter re-runs the search like the category filters do.
    /// </summary>
    partial void OnFilterUplannedInterventionsOnlyChanged(bool value) => SearchCommand.ExecuteAsync(null);


    #endregion
}
