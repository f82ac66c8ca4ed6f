/*
 * Edits one site record and hosts the child list view models for its tabs: contacts, cadrans,
 * cloches, paratonnerres, files, observations, interventions, contracts, devis and factures. Once
 * an existing site has been reloaded from the service, each child list is pointed at that site's
 * id, or at the client's id for client contacts. The current user's permissions gate saving, the
 * client commands, file rights and whether the devis and factures tabs are visible. The client can
 * be edited, created or picked in separate windows, and their results replace ItemToEdit.Client.
 * Geocoding fills in the address coordinates. A nearby-sites search runs from IsShowNearbyEnabled
 * and NearbyRadiusKm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Mapster;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.Core.Logging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class SiteEditViewModel : ERPFormViewModelBase<BSiteToEdit>
{
    /// <summary>
    /// Bound to the selected tab. NavigateToMap sets it to 14.
    /// </summary>
    [ObservableProperty] private int selectedTabIndex = 0;
    /// <summary>
    /// Every child view model is assigned in the constructor, so null! only covers the time before
    /// that assignment.
    /// </summary>
    [ObservableProperty] private ClientContactsViewModel clientsContactsVM = null!;
    [ObservableProperty] private SiteContactsViewModel sitesContactsVM = null!;
    [ObservableProperty] private CadransViewModel cadransVM = null!;
    [ObservableProperty] private ClochesViewModel clochesVM = null!;
    [ObservableProperty] private ParatonnerresViewModel paratonnerresVM = null!;
    [ObservableProperty] private FilesViewModel siteFilesVM = null!;
    [ObservableProperty] private SiteObservationsViewModel siteObservationsVM = null!;
    [ObservableProperty] private InterventionListViewModel interventionListVM = null!;
    [ObservableProperty] private InterventionsObservationsViewModel interventionsObservationsVM = null!;
    [ObservableProperty] private ContratsViewModel contratsVM = null!;
    [ObservableProperty] private DevisListViewModel devisVM = null!;
    [ObservableProperty] private FactureListViewModel facturesVM = null!;
    [ObservableProperty] private bool? isReadOnly = false;

    /// <summary>
    /// Turning this on starts a nearby-sites search, and turning it off clears the results.
    /// </summary>
    [ObservableProperty] private bool _isShowNearbyEnabled;

    /// <summary>
    /// NoNearbySitesFound is computed from this flag and NearbySites, so it is raised by hand here.
    /// Nothing would raise it otherwise.
    /// </summary>
    partial void OnIsShowNearbyEnabledChanged(bool value)
    {
        if (value)
        {
            // The task is not awaited. LoadNearbySitesAsync catches and logs its own service
            // exceptions.
            _ = LoadNearbySitesAsync();
        }
        else
        {
            NearbySites = null;
            OnPropertyChanged(nameof(NoNearbySitesFound));
        }
    }

    /// <summary>
    /// The default of 10 makes RadiusIs10 the only radius flag that is true at start.
    /// </summary>
    [ObservableProperty] private double _nearbyRadiusKm = 10; // 10 km par défaut
    [ObservableProperty] private List<SiteNearbyResultToList>? _nearbySites;

    /// <summary>
    /// All six RadiusIsN flags are raised so that the radio buttons bound to them follow. For
    /// example, going from 10 to 50 turns RadiusIs10 false and RadiusIs50 true. The search is
    /// repeated only while the nearby panel is shown.
    /// </summary>
    partial void OnNearbyRadiusKmChanged(double value)
    {
        OnPropertyChanged(nameof(RadiusIs5));
        OnPropertyChanged(nameof(RadiusIs10));
        OnPropertyChanged(nameof(RadiusIs20));
        OnPropertyChanged(nameof(RadiusIs50));
        OnPropertyChanged(nameof(RadiusIs100));
        OnPropertyChanged(nameof(RadiusIs200));
        if (IsShowNearbyEnabled)
        {
            _ = LoadNearbySitesAsync();
        }
    }

    /// <summary>
    /// A site without an Id counts as new and gets the creation title. Otherwise the title shows
    /// the site name.
    /// </summary>
    public override string Title
    {
        get
        {
            if (ItemToEdit == null || !ItemToEdit.Id.HasValue)
            {
                return "Nouveau site";
            }
            return "Modification du site " + ItemToEdit?.Nom_Site;
        }
    }

    public override string IconKey => "Pencil";

    /// <summary>
    /// The client's name is shown once a client is set, and the prompt text is shown otherwise.
    /// </summary>
    public override string Subtitle
    {
        get
        {
            if (ItemToEdit != null && ItemToEdit.Client != null)
            {
                return "Site du client " + ItemToEdit?.Client.Nom;
            }
            return "Renseignez les informations du nouveau site";
        }
    }

    /// <summary>Indique si les coordonnées GPS sont disponibles</summary>
    public bool HasCoordinates =>
        ItemToEdit?.Adresse?.Latitude != null && ItemToEdit?.Adresse?.Longitude != null;

    /// <summary>
    /// Value and label pairs for the combo boxes, taken from Enums each time the property is read.
    /// </summary>
    public List<Tuple<Cablage_Type, string>> Liste_Cablage_Type => Enums.Cablage_Type_GetAll();
    public List<Tuple<Horloge_Mecanique_Type, string>> Liste_Horloge_Mecanique_Type => Enums.Horloge_Mecanique_Type_GetAll();
    public List<Tuple<Horloge_Telecommande_Type, string>> Liste_Horloge_Telecommande_Type => Enums.Horloge_Telecommande_Type_GetAll();
    public List<Tuple<Beffroi_Type, string>> Liste_Beffroi_Type => Enums.Beffroi_Type_GetAll();
    public List<Tuple<Beffroi_Etat_General, string>> Liste_Beffroi_Etat_General => Enums.Beffroi_Etat_General_GetAll();
    public List<Tuple<Beffroi_Modele, string>> Liste_Beffroi_Modele => Enums.Beffroi_Modele_GetAll();
    public List<Tuple<Beffroi_Poutres_Support, string>> Liste_Beffroi_Poutres_Support => Enums.Beffroi_Poutres_Support_GetAll();
    public List<Tuple<Beffroi_Echelles_Escalier, string>> Liste_Beffroi_Echelles_Escalier => Enums.Beffroi_Echelles_Escalier_GetAll();
    public List<Tuple<Beffroi_Passage_Cloches, string>> Liste_Beffroi_Passage_Cloches => Enums.Beffroi_Passage_Cloches_GetAll();
    public List<Tuple<Beffroi_Plancher, string>> Liste_Beffroi_Plancher => Enums.Beffroi_Plancher_GetAll();
    public List<Tuple<Beffroi_Intervention, string>> Liste_Beffroi_Intervention => Enums.Beffroi_Intervention_GetAll();
    /// <summary>
    /// False when there is no account store or no current user. It gates saving, all the client
    /// commands and the add, edit and delete rights on site files.
    /// </summary>
    private bool CanUserEditSite =>
            _accountStore != null
        && _accountStore.CurrentUser != null
        && _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Sites_Edit);

    /// <summary>
    /// Shown only for a saved site (Id set) whose user holds at least one of the three devis
    /// rights.
    /// </summary>
    public bool IsDevisVMVisible
    {
        get
        {
            if (ItemToEdit != null && ItemToEdit.Id.HasValue
                && _accountStore.CurrentUser != null
                && (_accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Devis_Read)
                    || _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Devis_ReadSansPrix)
                    || _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Devis_Write)))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Same rule as the devis tab, using the facture read or write right.
    /// </summary>
    public bool IsFacturesVMVisible
    {
        get
        {
            if (ItemToEdit != null && ItemToEdit.Id.HasValue
                && _accountStore.CurrentUser != null
                && (_accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Facture_Read)
                    || _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Facture_Write)))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The child view models come from dependency injection. The instance argument is the site to
    /// edit, which may be a new one with no Id.
    /// </summary>
    public SiteEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service,
        ERPAccountStore accountStore, ClientContactsViewModel clientContactsViewModel, SiteContactsViewModel siteContactsViewModel, CadransViewModel cadransViewModel, ClochesViewModel clochesViewModel,
        ParatonnerresViewModel paratonnerresViewModel, FilesViewModel siteFilesViewModel, SiteObservationsViewModel siteObservationsViewModel,
        InterventionListViewModel interventionListViewModel, InterventionsObservationsViewModel interventionsObservationsViewModel,
        ContratsViewModel contratsViewModel, DevisListViewModel devisViewModel, FactureListViewModel facturesViewModel, BSiteToEdit instance)
        : base(appLogger, uiService, service, accountStore, instance)
    {
        ClientsContactsVM = clientContactsViewModel;
        SitesContactsVM = siteContactsViewModel;
        CadransVM = cadransViewModel;
        ClochesVM = clochesViewModel;
        ParatonnerresVM = paratonnerresViewModel;
        // The file rights are read once here from the current user. A later change of user or
        // rights does not update them.
        siteFilesViewModel.RightsCanAdd = CanUserEditSite;
        siteFilesViewModel.RightsCanEdit = CanUserEditSite;
        siteFilesViewModel.RightsCanDelete = CanUserEditSite;
        SiteFilesVM = siteFilesViewModel;
        SiteObservationsVM = siteObservationsViewModel;
        InterventionsObservationsVM = interventionsObservationsViewModel;
        InterventionListVM = interventionListViewModel;
        // A new site gives 0. LoadEntityCoreAsync sets the real id again after reloading an
        // existing site.
        InterventionListVM.SiteId = instance?.Id ?? 0;
        ContratsVM = contratsViewModel;
        DevisVM = devisViewModel;
        FacturesVM = facturesViewModel;
    }

    /// <summary>
    /// The base initialization runs first, then the entity is loaded.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    /// <summary>
    /// When the Client property changes, the client contacts list is moved to the new client's id
    /// (null if the client was cleared). PrepareEmailCommand is re-evaluated on every property
    /// change because it depends on the client's email.
    /// </summary>
    protected override void OnItemToEditPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnItemToEditPropertyChanged(e);
        if (e.PropertyName == nameof(ItemToEdit.Client) && ClientsContactsVM != null)
        {
            ClientsContactsVM.ClientId = ItemToEdit.Client?.Id;
        }
        PrepareEmailCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// When ItemToEdit is replaced as a whole, the computed properties that read it are raised
    /// again.
    /// </summary>
    protected override void OnItemToEditChanged()
    {
        base.OnItemToEditChanged();
        OnPropertyChanged(nameof(HasCoordinates));
        OnPropertyChanged(nameof(IsDevisVMVisible));
        OnPropertyChanged(nameof(IsFacturesVMVisible));
        PrepareEmailCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// The client commands and the email command depend on ItemToEdit and on permissions, so they
    /// are refreshed together with the base commands.
    /// </summary>
    protected override void RefreshCommandsState()
    {
        EditClientCommand.NotifyCanExecuteChanged();
        SelectClientCommand.NotifyCanExecuteChanged();
        PrepareEmailCommand.NotifyCanExecuteChanged();
        base.RefreshCommandsState();
    }

    /// <summary>
    /// A new site (no id or id not above zero) is returned as is, with an empty address when it has
    /// none; an existing one is reloaded from
    /// the service and every child list gets its site id, or the client id for client contacts, so
    /// the tabs show that site's data.
    /// </summary>
    protected override async Task<BSiteToEdit?> LoadEntityCoreAsync()
    {
        // Id > 0 is false for a null Id, so both null and 0 take the new-site path below.
        if (ItemToEdit != null && ItemToEdit.Id > 0)
        {
            var resulter = await _service.Site_GetForEditAsync(ItemToEdit.Id.Value);
            // The data is used only if the result is non-null, accepted by HandleApiResult and
            // carries data. Any other result makes the load return null.
            if (resulter != null && HandleApiResult(resulter) && resulter.Data != null)
            {
                ClientsContactsVM.ClientId = resulter.Data.Client?.Id;
                SitesContactsVM.SiteId = resulter.Data.Id;
                CadransVM.SiteId = resulter.Data.Id;
                ClochesVM.SiteId = resulter.Data.Id;
                ParatonnerresVM.SiteId = resulter.Data.Id;
                SiteFilesVM.FileLinkType = FileLinkType.Site;
                SiteFilesVM.FileLinkId = resulter.Data.Id;
                SiteObservationsVM.SiteId = resulter.Data.Id;
                InterventionListVM.SiteId = resulter.Data.Id;
                InterventionsObservationsVM.SiteId = resulter.Data.Id;
                ContratsVM.SiteId = resulter.Data.Id;
                DevisVM.SiteId = resulter.Data.Id;
                FacturesVM.SiteId = resulter.Data.Id;
                // A site without an address gets an empty one, so the address fields bound to it
                // have somewhere to store what is typed.
                resulter.Data.Adresse ??= new BAdresseToEdit { IsActive = true };
                return resulter.Data;
            }
            else
            {
                return null;
            }
        }
        // A new site keeps the instance it was given, and only a missing address is added.
        if (ItemToEdit != null)
        {
            ItemToEdit.Adresse ??= new BAdresseToEdit { IsActive = true };
        }
        return ItemToEdit;
    }

    /// <summary>
    /// Saving needs both the edit-site right and whatever the base class requires.
    /// </summary>
    protected override bool CanSave()
    {
        return CanUserEditSite && base.CanSave();
    }

    /// <summary>
    /// Returns the id from the service as a boxed int. It returns null when there is no item, the
    /// call is rejected or no id comes back.
    /// </summary>
    protected override async Task<object?> SaveCoreAsync()
    {
        int? resultId = null;
        if (ItemToEdit != null)
        {
            // The current company is filled in only when none is set, so an existing site keeps
            // its own company.
            if (!ItemToEdit.CompanyId.HasValue)
            {
                ItemToEdit.CompanyId = _accountStore.CurrentCompanyId;
            }
            var result = await _service.Site_EditAsync(ItemToEdit);
            if (result != null && HandleApiResult(result))
            {
                if (result.Data != null)
                {
                    resultId = result.Data.Value;
                }
            }
        }
        return resultId;
    }

    private bool CanEditClient()
    {
        return ItemToEdit != null && CanUserEditSite;
    }

    /// <summary>
    /// Generates EditClientCommand, which is enabled only when a site is loaded and the user may
    /// edit sites.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEditClient))]
    private void EditClient()
    {
        if (ItemToEdit != null)
        {
            // A saved client is opened by its id. An unsaved client is passed as
            // ItemToEdit.Client.Clone() instead of the instance itself, and a blank client is
            // passed when there is none.
            if (ItemToEdit.Client != null && ItemToEdit.Client.Id.HasValue)
            {
                int clientId = ItemToEdit.Client.Id.Value;
                var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, clientId);
                // The close callback decides whether the site's client is replaced.
                UI.OpenWindow<ClientEditView, object?>(vm, null, false, async () => await EditClientClosedActionAsync(vm));
            }
            else
            {
                var newClient = ItemToEdit.Client != null ? ItemToEdit.Client.Clone() : new BClientToEdit();
                var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, newClient);
                UI.OpenWindow<ClientEditView, object?>(vm, null, false, async () => await EditClientClosedActionAsync(vm));
            }
        }
    }

    /// <summary>
    /// The window result is handled by its type. An int is taken as a saved client id and reloaded
    /// from the service, and a BClientToEdit is used as is. A null result, or one of any other
    /// type, leaves the client unchanged.
    /// </summary>
    private async Task EditClientClosedActionAsync(ClientEditViewModel vm)
    {
        if (vm.Result != null && ItemToEdit != null)
        {
            if (vm.Result is int id)
            {
                var resulter = await _service.Client_GetForEditAsync(id);
                ItemToEdit.Client = resulter.Data;
            }
            else if (vm.Result is BClientToEdit editResult)
            {
                ItemToEdit.Client = editResult;
            }
        }
    }

    private bool CanAddClient()
    {
        return ItemToEdit != null && CanUserEditSite;
    }

    /// <summary>
    /// Always starts from a blank client, even if the site already has one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanAddClient))]
    private void AddClient()
    {
        if (ItemToEdit != null)
        {
            var client = new BClientToEdit();
            var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, client);
            UI.OpenWindow<ClientEditView, object?>(vm, null, false, async () => await AddClientClosedActionAsync(vm));
        }
    }

    /// <summary>
    /// Handles the window result the same way as EditClientClosedActionAsync.
    /// </summary>
    private async Task AddClientClosedActionAsync(ClientEditViewModel vm)
    {
        if (vm.Result != null && ItemToEdit != null)
        {
            if (vm.Result is int resultId)
            {
                var resulter = await _service.Client_GetForEditAsync(resultId);
                ItemToEdit.Client = resulter.Data;
            }
            else if (vm.Result is BClientToEdit editResult)
            {
                ItemToEdit.Client = editResult;
            }
        }
    }

    /// <summary>
    /// Only the permission is checked here, and the method body checks for the item itself.
    /// </summary>
    private bool CanSelectClient()
    {
        return CanUserEditSite;
    }

    [RelayCommand(CanExecute = nameof(CanSelectClient))]
    private async Task SelectClientAsync()
    {
        if (ItemToEdit != null)
        {
            var vm = ActivatorUtilities.CreateInstance<ClientSelectViewModel>(App.CurrentApp.Services);
            // A null return leaves the client unchanged. Otherwise the full client is fetched by
            // the selected id.
            var clientSelectResult = await UI.ShowDialogAsync<ClientSelectView, ClientToList>(vm);
            if (clientSelectResult != null)
            {
                var resulter = await _service.Client_GetForEditAsync(clientSelectResult.Id.Value);
                ItemToEdit.Client = resulter.Data;
            }
        }
    }

    [RelayCommand]
    private void NavigateToMap()
    {
        // Index 14 is the "À proximité" tab (sites around this one's coordinates) in the view's tab
        // order; moving tabs requires updating this. Showing it loads the nearby sites.
        SelectedTabIndex = 14;
        IsShowNearbyEnabled = true;
    }

    /// <summary>
    /// Builds a text query from the address and asks the service for coordinates. Each of street,
    /// city and postcode falls back to the client's main address on its own. For example, a site
    /// with a street but no postcode takes the postcode from the client.
    /// </summary>
    [RelayCommand]
    private async Task GeocodeSiteAsync()
    {
        if (ItemToEdit == null)
        {
            return;
        }

        // The coordinates are written into Adresse later, so it must exist before the call.
        if (ItemToEdit.Adresse == null)
        {
            ItemToEdit.Adresse = new BAdresseToEdit { IsActive = true };
        }

        var adr = ItemToEdit.Adresse;
        var clientAdr = ItemToEdit.Client?.MainAdresse?.Adresse;

        // ?? only replaces null, so an empty string in a site field is kept and not replaced by
        // the client's value.
        string street = adr?.Adresse_Txt ?? clientAdr?.Adresse_Txt;
        string city = adr?.Ville ?? clientAdr?.Ville;
        string zip = adr?.Code_Postal ?? clientAdr?.Code_Postal;

        string query = "";
        string featureType = "address";
        
        // For example, street "1 rue X", postcode "75001" and city "Paris" give "1 rue X 75001
        // Paris" with type "address". With no street but a site name, the name goes in place of
        // the street and the type becomes "poi".
        if (!string.IsNullOrWhiteSpace(street))
        {
            query = $"{street} {zip} {city}";
        }
        else if (!string.IsNullOrWhiteSpace(ItemToEdit.Nom_Site))
        {
            query = $"{ItemToEdit.Nom_Site} {zip} {city}";
            featureType = "poi";
        }
        else
        {
            query = $"{zip} {city}";
        }

        // With no street, no name, no postcode and no city, the last branch produces a single
        // space. That counts as whitespace and ends here with an error.
        if (string.IsNullOrWhiteSpace(query))
        {
            NotifyError("Veuillez saisir une adresse ou un nom de site avec code postal/ville pour géolocaliser.");
            return;
        }

        // IsBusy is reset in finally, so a failed call does not leave the view busy.
        IsBusy = true;
        try
        {
            var result = await _service.Adresse_GeocodeAsync(query, featureType);
            // Only a successful result with data changes the coordinates. Anything else only shows
            // a warning.
            if (result != null && result.IsSuccess && result.Data != null)
            {
                ItemToEdit.Adresse!.Latitude = result.Data.Latitude;
                ItemToEdit.Adresse!.Longitude = result.Data.Longitude;
                
                // The coordinates are set on the nested address object, so HasCoordinates,
                // ItemToEdit and Adresse are raised by hand to refresh the bindings.
                OnPropertyChanged(nameof(HasCoordinates));
                OnPropertyChanged(nameof(ItemToEdit));
                ItemToEdit.RaisePropertyChanged("Adresse");
                
                NotifySuccess("Géolocalisation récupérée avec succès.");
            }
            else
            {
                NotifyWarning("Aucune coordonnée trouvée pour cette adresse.");
            }
        }
        catch (Exception ex)
        {
            NotifyError("Erreur lors du géocodage : " + ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
    /// <summary>
    /// The setters ignore false, so unchecking one radio button does not change the radius.
    /// Checking one sets NearbyRadiusKm, and its change handler then raises all six flags.
    /// </summary>
    public bool RadiusIs5 { get => NearbyRadiusKm == 5; set { if (value) NearbyRadiusKm = 5; } }
    public bool RadiusIs10 { get => NearbyRadiusKm == 10; set { if (value) NearbyRadiusKm = 10; } }
    public bool RadiusIs20 { get => NearbyRadiusKm == 20; set { if (value) NearbyRadiusKm = 20; } }
    public bool RadiusIs50 { get => NearbyRadiusKm == 50; set { if (value) NearbyRadiusKm = 50; } }
    public bool RadiusIs100 { get => NearbyRadiusKm == 100; set { if (value) NearbyRadiusKm = 100; } }
    public bool RadiusIs200 { get => NearbyRadiusKm == 200; set { if (value) NearbyRadiusKm = 200; } }


    /// <summary>
    /// True only while the nearby panel is shown and the list is null or empty. When the panel is
    /// hidden it is false, whatever the list holds.
    /// </summary>
    public bool NoNearbySitesFound => IsShowNearbyEnabled && (NearbySites == null || NearbySites.Count == 0);
    /// <summary>
    /// Also generates LoadNearbySitesCommand. The flag and radius handlers call the method
    /// directly.
    /// </summary>
    [RelayCommand]
    /// <summary>Charge les sites à proximité du site actuel</summary>
    public async Task LoadNearbySitesAsync()
    {
        // An unsaved site (no Id, or 0) has nothing to search around, so the list is just cleared.
        if (ItemToEdit == null || !ItemToEdit.Id.HasValue || ItemToEdit.Id.Value == 0)
        {
            NearbySites = null;
            OnPropertyChanged(nameof(NoNearbySitesFound));
            return;
        }

        try
        {
            IsBusy = true;
            Status = "Recherche des sites à proximité...";

            // Sends the site's company, the SiteOrClient coordinates and the current radius.
            // Passing default as the token means the search cannot be cancelled from here.
            var result = await _service.Sites_GetNearbyFromCoordinatesAsync(new SiteGetNearbyFromCoordinatesRequest()
            {
                CompanyId = ItemToEdit.CompanyId,
                Latitude = ItemToEdit.SiteOrClientLatitude,
                Longitude = ItemToEdit.SiteOrClientLongitude,
                RadiusInKm = NearbyRadiusKm
            }, default);

            if (result != null && result.IsSuccess)
            {
                // A successful result with no data also leaves the list null.
                NearbySites = result.Data?.Items;
            }
            else
            {
                NearbySites = null;
            }
        }
        catch (Exception ex)
        {
            // A failure is logged and the list cleared, so the view shows the empty state rather
            // than older results.
            Log.Error(ex, "Erreur lors de la recherche des sites à proximité");
            NearbySites = null;
        }
        finally
        {
            IsBusy = false;
            // Raised in finally, so the empty-state flag is up to date after success, failure or
            // an exception.
            OnPropertyChanged(nameof(NoNearbySitesFound));
        }
    }

    /// <summary>
    /// Opens another edit window for a nearby site from its id alone. The new view model loads the
    /// rest of the site.
    /// </summary>
    [RelayCommand]
    /// <summary>Ouvre un site depuis la liste des sites à proximité</summary>
    private void OpenSite(SiteNearbyResultToList site)
    {
        if (site != null && site.Id > 0)
        {
            var editSite = new BSiteToEdit() { Id = site.Id };
            var vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, editSite);
            UI.OpenWindow<SiteEditView, object?>(vm, null, false, async () =>
            {
                // When that window closes, a site change is broadcast to other listeners. The
                // nearby list is then reloaded if it is still shown, since the other site may have
                // moved.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>());
                if (IsShowNearbyEnabled)
                {
                    await LoadNearbySitesAsync();
                }
            });
        }
    }

    /// <summary>
    /// Enabled only when the site has a client with a non-empty email. OnItemToEditPropertyChanged,
    /// OnItemToEditChanged and RefreshCommandsState re-evaluate it.
    /// </summary>
    private bool CanPrepareEmail()
    {
        return ItemToEdit != null
            && ItemToEdit.Client != null
            && !string.IsNullOrEmpty(ItemToEdit.Client.Email);
    }

    [RelayCommand(CanExecute = nameof(CanPrepareEmail))]
    private void PrepareEmail()
    {
        if (ItemToEdit != null && ItemToEdit.Client != null && !string.IsNullOrEmpty(ItemToEdit.Client.Email))
        {
            // The client's email goes to MailHelper.OpenCleanEml, together with two empty strings
            // and an empty list.
            MailHelper.OpenCleanEml(ItemToEdit.Client.Email, "", "", new List<string>());
        }
    }
}
