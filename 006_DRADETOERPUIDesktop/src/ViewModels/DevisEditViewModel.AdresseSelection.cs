/*
 * Resolves a quote's stored client and site ids into selected objects, and fills its header text
 * and site details from the server. LoadSelectedContractantAsync turns the contracting-client,
 * billing-client and site ids on the object it is given into selected items through search calls.
 * The two address methods fetch the full client for ItemToEdit, pick one of its addresses and
 * write a formatted header. SelectSiteAsync copies site fields onto the quote's editable site. The
 * three Select methods set IsBusy while they run and clear it in finally, so it is reset even on
 * an early return or an exception.
 */
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.Shared.Bases;
using DRADETO.ERP.Shared.Extensions;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Helpers;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Microsoft.Extensions.DependencyInjection;
namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
{
    #region EDIT ITEM FUNCTIONS

    /// <summary>
    /// The three lookups are independent and awaited one after another. A null id leaves its
    /// Selected property as it was. A lookup that returns no item, or no response, sets that
    /// property to null.
    /// </summary>
    public async Task LoadSelectedContractantAsync(BDevisToEdit data)
    {
        if (data.ClientId_Contractant != null)
        {
            // The company falls back to the current account's company when the quote has none. The
            // search is limited to this one id, so FirstOrDefault takes the match or null.
            var response = await _service.Clients_SearchAsync(new ClientSearchRequest { CompanyId = data.CompanyId ?? _accountStore.CurrentCompanyId, ClientIdsToSearch = new List<int> { data.ClientId_Contractant.Value } });
            data.SelectedClient_Contractant = response?.Data?.Items?.FirstOrDefault();
        }

        if (data.ClientId_Facture != null)
        {
            var response = await _service.Clients_SearchAsync(new ClientSearchRequest { CompanyId = data.CompanyId ?? _accountStore.CurrentCompanyId, ClientIdsToSearch = new List<int> { data.ClientId_Facture.Value } });
            data.SelectedClient_Facture = response?.Data?.Items?.FirstOrDefault();
        }

        if (data.SiteId != null)
        {
            // Unlike the client searches, the site lookup sends only the id and no company.
            var response = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest { SitesIdsToSearch = new List<int> { data.SiteId.Value } });
            data.SelectedSite = response?.Data?.Items?.FirstOrDefault();
        }
    }

    public async Task SelectContractantAdresseAsync()
    {
        // With no contracting client the method returns before IsBusy is set.
        if (ItemToEdit?.ClientId_Contractant == null) return;
        try
        {
            IsBusy = true;

            var response = await _service.Client_GetForEditAsync(ItemToEdit.ClientId_Contractant.Value);
            if (response?.IsSuccess == true && response.Data != null)
            {
                var client = response.Data;
                if (client == null) return;

                BClientAdresseToEdit? currentAdresse = null;
                // A stored address id takes priority. If no address of the client has that id, the
                // automatic choice below runs instead.
                if (ItemToEdit.AdresseId_Contractant.HasValue && client.Adresses != null)
                    currentAdresse = client.Adresses.Where(o => o.Id == ItemToEdit.AdresseId_Contractant).FirstOrDefault();
                if (currentAdresse == null && client.Adresses?.Any() == true)
                {
                    // Example: with three addresses and exactly one flagged as default, that one
                    // is used. With two flagged and three addresses in all, neither rule matches
                    // and the user picks in a dialog.
                    if (client.Adresses.Where(o => o.IsDefautContractant).Count() == 1)
                        currentAdresse = client.Adresses.Where(o => o.IsDefautContractant).First();
                    else if (client.Adresses.Count == 1)
                        currentAdresse = client.Adresses.First();
                    else
                    {
                        // The dialog gets the inner address objects. The chosen one is mapped back
                        // to its client address with ==. Cancelling yields null, so the header is
                        // left unchanged.
                        AdresseSelectViewModel viewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, client.Adresses.Select(o => o.Adresse).ToList());
                        BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(viewModel);
                        currentAdresse = chosenAddr is null ? null : client.Adresses.FirstOrDefault(o => o.Adresse == chosenAddr);
                    }
                }

                if (currentAdresse != null)
                {
                    // This instance gets an empty list and is used only for its formatting method.
                    AdresseSelectViewModel _viewAdresse = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, new List<BAdresseToEdit>());
                    ItemToEdit.ClientEntete_Contractant = _viewAdresse.GetFormattedAdresse(currentAdresse);
                }

                // These run whenever the client fetch succeeds, whether or not an address was
                // found or chosen.
                await LoadSelectedClientAsync(ItemToEdit);
                UpdateSelectedClientName();
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task SelectFactureAdresseAsync()
    {
        // With no billing client the method returns before IsBusy is set.
        if (ItemToEdit?.ClientId_Facture == null)
            return;

        try
        {
            IsBusy = true;

            var response = await _service.Client_GetForEditAsync(ItemToEdit.ClientId_Facture.Value);
            if (response?.IsSuccess == true && response.Data != null)
            {
                var client = response.Data;
                if (client == null)
                    return;

                BClientAdresseToEdit? currentAdresse = null;
                if (ItemToEdit.AdresseId_Facture.HasValue && (client?.Adresses != null))
                    currentAdresse = client.Adresses.Where(o => o.Id == ItemToEdit.AdresseId_Facture).FirstOrDefault();
                if ((currentAdresse == null) && (client?.Adresses?.Any() == true))
                {
                    // The automatic choice for the billing address also uses the
                    // IsDefautContractant flag. A client with several addresses and no single
                    // flagged one therefore leads to the dialog.
                    if (client.Adresses.Where(o => o.IsDefautContractant).Count() == 1)
                        currentAdresse = client.Adresses.Where(o => o.IsDefautContractant).First();
                    else if (client.Adresses.Count == 1)
                        currentAdresse = client.Adresses.First();
                    else
                    {
                        AdresseSelectViewModel viewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, client.Adresses.Select(o => o.Adresse).ToList());
                        BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(viewModel);
                        currentAdresse = chosenAddr is null ? null : client.Adresses.FirstOrDefault(o => o.Adresse == chosenAddr);
                    }
                }

                if (currentAdresse != null)
                {
                    AdresseSelectViewModel _viewAdresse = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, new List<BAdresseToEdit>());
                    // Only the billing header is written. The contracting header keeps its value.
                    ItemToEdit.ClientEntete_Facture = _viewAdresse.GetFormattedAdresse(currentAdresse);
                }

                await LoadSelectedClientAsync(ItemToEdit);
                UpdateSelectedClientName();
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task SelectSiteAsync()
    {
        // With no site id the method returns without a request and without touching IsBusy.
        if (ItemToEdit?.SiteId == null) return;
        try
        {
            IsBusy = true;

            var response = await _service.Site_GetForEditAsync(ItemToEdit.SiteId.Value);
            if (response?.IsSuccess == true && response.Data != null)
            {
                var site = response.Data;
                if (site == null) return;

                // Update editable site object
                if (ItemToEdit.ChantierSite == null)
                    ItemToEdit.ChantierSite = new BSiteToEdit();

                // Only these seven fields are copied. Any other values already held by an existing
                // ChantierSite stay as they were.
                ItemToEdit.ChantierSite.Libelle = site.Libelle;
                ItemToEdit.ChantierSite.CodeInterne = site.CodeInterne;
                ItemToEdit.ChantierSite.LibelleAffichage = site.LibelleAffichage;
                ItemToEdit.ChantierSite.AdresseSite_Rue = site.AdresseSite_Rue;
                ItemToEdit.ChantierSite.AdresseSite_Rue2 = site.AdresseSite_Rue2;
                ItemToEdit.ChantierSite.AdresseSite_CodePostal = site.AdresseSite_CodePostal;
                ItemToEdit.ChantierSite.AdresseSite_Ville = site.AdresseSite_Ville;
            }
        }
        finally
        {
            // Cleared in finally, so a failed request does not leave the view busy.
            IsBusy = false;
        }
    }

    #endregion
}
