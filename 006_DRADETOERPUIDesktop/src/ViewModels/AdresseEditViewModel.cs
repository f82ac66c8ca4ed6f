/*
 * Backs the form that edits one client address and fetches its latitude and longitude from the
 * service. Initialisation runs the base setup and then the entity load, where the load hook either
 * builds a new active client address or makes sure the existing one has a nested address object.
 * The geocode command reads the address fields, calls the service, and writes the coordinates back
 * into the same nested object. HasCoordinates is raised again whenever the item is replaced or
 * geocoding succeeds, so bindings see the new value.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.Core.Logging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class AdresseEditViewModel :
    ERPFormViewModelBase<BClientAdresseToEdit>
{
    /// <summary>
    /// Any missing level, meaning the item, its address or a blank title, falls back to the generic
    /// new-address caption.
    /// </summary>
    public override string Title =>
        ItemToEdit == null || ItemToEdit.Adresse == null || string.IsNullOrWhiteSpace(ItemToEdit.Adresse.Titre)
            ? "Nouvelle adresse"
            : $"Adresse : {ItemToEdit.Adresse.Titre}";

    public override string Subtitle => "Renseigner les coordonnées de l'adresse";
    public override string IconKey => "Pencil";

    /// <summary>
    /// True only when both coordinates are set; a latitude without a longitude still counts as no
    /// coordinates.
    /// </summary>
    public bool HasCoordinates => ItemToEdit?.Adresse?.Latitude.HasValue == true && ItemToEdit?.Adresse?.Longitude.HasValue == true;

    [ObservableProperty]
    private bool? isReadOnly = false;

    public AdresseEditViewModel(
        IAppLogger appLogger,
        IDesktopUIService uiService,
        IERPService service,
        ERPAccountStore accountStore,
        BClientAdresseToEdit instance)
        : base(appLogger, uiService, service, accountStore, instance)
    {
    }

    protected override void OnItemToEditChanged()
    {
        base.OnItemToEditChanged();
        // HasCoordinates is computed rather than stored, so it has to be raised by hand whenever
        // the underlying item changes.
        OnPropertyChanged(nameof(HasCoordinates));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    protected override async Task<BClientAdresseToEdit?> LoadEntityCoreAsync()
    {
        if (ItemToEdit == null)
        {
            // With nothing passed in, a fresh client address is created with an already active
            // nested address.
            return new BClientAdresseToEdit
            {
                IsActive = true,
                Adresse = new BAdresseToEdit { IsActive = true }
            };
        }

        if (ItemToEdit.Adresse == null)
        {
             // The existing instance is changed in place, so the caller's object gains the empty
             // address too.
             ItemToEdit.Adresse = new BAdresseToEdit { IsActive = true };
        }

        return await Task.FromResult(ItemToEdit);
    }

    protected override async Task<object> SaveCoreAsync()
    {
        // Hands back the edited instance itself; no service call is made here.
        return await Task.FromResult(ItemToEdit);
    }

    [RelayCommand]
    private async Task GeocodeAsync()
    {
        if (ItemToEdit == null || ItemToEdit.Adresse == null)
            return;

        string searchString = "";
        string queryType = "address";

        if (!string.IsNullOrWhiteSpace(ItemToEdit.Adresse.Adresse_Txt))
        {
            searchString = $"{ItemToEdit.Adresse.Adresse_Txt} {ItemToEdit.Adresse.Code_Postal} {ItemToEdit.Adresse.Ville}";
        }
        else
        {
            // Without a street line, the search falls back to postal code and city only. If both
            // are empty this yields " ", which the check below rejects.
            searchString = $"{ItemToEdit.Adresse.Code_Postal} {ItemToEdit.Adresse.Ville}";
        }

        if (string.IsNullOrWhiteSpace(searchString))
        {
            NotifyError("Veuillez saisir au moins un code postal et une ville pour géolocaliser.");
            return;
        }

        IsBusy = true;
        try
        {
            // Any coordinates already on the address are overwritten only if the call succeeds and
            // returns data.
            var response = await _service.Adresse_GeocodeAsync(searchString, queryType);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                ItemToEdit.Adresse.Latitude = response.Data.Latitude;
                ItemToEdit.Adresse.Longitude = response.Data.Longitude;
                OnPropertyChanged(nameof(HasCoordinates));
                NotifySuccess("Géolocalisation récupérée avec succès.");
            }
            else
            {
                NotifyWarning("Aucune coordonnée trouvée pour cette adresse.");
            }
        }
        catch (Exception ex)
        {
             NotifyError($"Erreur lors du géocodage : {ex.Message}");
        }
        finally
        {
            // The busy flag is cleared in every outcome, including the caught exception path.
            IsBusy = false;
        }
    }
}
