/*
 * Reacts to a new client or site on the invoice being edited, keeping client, billing address and
 * site consistent. Both handlers fetch the client with its addresses through the service and pick
 * a billing address by the same rules. They then write the ids and header infos onto ItemToEdit.
 * Each uses its own busy flag to ignore calls made while it is still awaiting. Both end by
 * refreshing command state, reloading the selected client and updating the displayed name.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Helpers;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
{
    private async Task SelectedClientChangedAsync(ClientToList? selectedClient, bool forceNoUI = false)
    {
        // Returns while a previous client selection is still running (flag set before the first
        // await, cleared at the end), so no second run can start mid-way.
        if (_isSelectingAdresse || ItemToEdit is null)
            return;

        // Clearing the client resets client and address fields but leaves the site untouched.
        if (selectedClient is null)
        {
            ItemToEdit.ClientId = null;
            ItemToEdit.AdresseId = null;
            ItemToEdit.ClientEntete = null;
            ItemToEdit.SelectedClient = null;
            RefreshCommandsState();
            return;
        }

        _isSelectingAdresse = true;

        BAdresseToEdit? selectedAdresse = null;
        var apiResult = await _service.Client_GetForEditAsync(selectedClient.Id.Value);
        var list = apiResult?.Data?.Adresses;
        // A null result or an empty address list leaves selectedAdresse null, so the invoice gets
        // no address.
        if (list?.Any() == true)
        {
            // Order of choice: a single address, else the only default billing address, else the
            // only default contracting address. Example: two addresses flagged default billing and
            // one flagged default contracting gives the contracting one.
            if (list.Count == 1)
            {
                selectedAdresse = list.First().Adresse;
            }
            else if (list.Count(o => o.IsDefautFacture) == 1)
            {
                selectedAdresse = list.FirstOrDefault(o => o.IsDefautFacture)?.Adresse;
            }
            else if (list.Count(o => o.IsDefautContractant) == 1)
            {
                selectedAdresse = list.FirstOrDefault(o => o.IsDefautContractant)?.Adresse;
            }
            else if (forceNoUI)
            {
                // With no UI allowed, the first address is taken rather than asking.
                selectedAdresse = list.FirstOrDefault()?.Adresse;
            }
            else
            {
                AdresseSelectViewModel model = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, list.Select(o => o.Adresse).ToList());
                // The dialog can return null, which leaves the address empty.
                selectedAdresse = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit?>(model);
            }
        }

        // The -1 fallback makes an unset stored id differ from any selected id. When no address is
        // selected the left side is null and never equals an int, so infos are always rewritten in
        // that case.
        bool updateInfos = selectedClient.Id != (ItemToEdit.ClientId ?? -1)
            || selectedAdresse?.Id != (ItemToEdit.AdresseId ?? -1);

        ItemToEdit.ClientId = selectedClient.Id;
        ItemToEdit.AdresseId = selectedAdresse?.Id;
        ItemToEdit.SelectedClient = selectedClient;

        if (updateInfos)
        {
            ItemToEdit.ClientEntete = null;
            ItemToEdit.SetClientInfos(apiResult?.Data, selectedAdresse);
        }

        //Recherche de site
        if (ItemToEdit.SiteId is null)
        {
            var apiResultSites = await _service.Sites_SearchByClientIdAsync(new SiteSearchByClientIdRequest { ClientId = selectedClient.Id }, default);
            var sites = apiResultSites.Data?.Items;
            SiteToList? selectedSite = null;
            if (sites != null && sites.Count() == 1)
            {
                selectedSite = sites.First();
            }
            ItemToEdit.SiteId = selectedSite?.Id;
            ItemToEdit.SelectedSite = selectedSite;
            ItemToEdit.SetSiteInfos(selectedSite);
        }

        RefreshCommandsState();

        await LoadSelectedClientAsync(ItemToEdit);
        UpdateSelectedClientName();

        _isSelectingAdresse = false;
    }

    private async Task SelectedSiteChangedAsync(SiteToList? selectedSite, bool forceChange = false, bool forceNoUI = false)
    {
        // Uses a separate flag from the client handler, so a site change started from within the
        // client handler still runs.
        if (_isSelectingSiteAdresse || ItemToEdit is null)
            return;

        if (selectedSite is null)
        {
            ItemToEdit.SiteId = null;
            ItemToEdit.SiteEntete = null;
            ItemToEdit.SelectedSite = null;
            RefreshCommandsState();
            return;
        }

        _isSelectingSiteAdresse = true;

        // forceChange rewrites the site header even when the same site is chosen again.
        bool updateInfos = forceChange || selectedSite.Id != (ItemToEdit.SiteId ?? -1);

        ItemToEdit.SiteId = selectedSite.Id;
        ItemToEdit.SelectedSite = selectedSite;

        if (updateInfos)
        {
            ItemToEdit.SiteEntete = null;
            ItemToEdit.SetSiteInfos(selectedSite);
        }

        BClientToEdit? clientInfo = null;
        List<BClientAdresseToEdit>? clientAdresses = null;

        //Recherche de l'adresse de facturation du client
        if (selectedSite.Client_Id is not null)
        {
            var apiResult = await _service.Client_GetForEditAsync(selectedSite.Client_Id.Value);
            if (apiResult?.Data != null)
            {
                clientInfo = apiResult.Data;
                clientAdresses = clientInfo.Adresses;
            }
        }

        //Adresse de facturation
        if (ItemToEdit.ClientId is null && ItemToEdit.AdresseId is null)
        {
            ItemToEdit.ClientId = selectedSite.Client_Id;
            BAdresseToEdit? selectedAdresse = null;
            if (clientAdresses != null)
            {
                if (clientAdresses.Count() == 1)
                {
                    selectedAdresse = clientAdresses.First().Adresse;
                }
                else if (clientAdresses.Count(o => o.IsDefautFacture) == 1)
                {
                    selectedAdresse = clientAdresses.FirstOrDefault(o => o.IsDefautFacture)?.Adresse;
                }
                else if (clientAdresses.Count(o => o.IsDefautContractant) == 1)
                {
                    selectedAdresse = clientAdresses.FirstOrDefault(o => o.IsDefautContractant)?.Adresse;
                }
                else if (forceNoUI)
                {
                    selectedAdresse = clientAdresses.FirstOrDefault()?.Adresse;
                }
                else
                {
                    AdresseSelectViewModel model = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, clientAdresses.Select(o => o.Adresse).ToList());
                    selectedAdresse = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit?>(model);
                }
            }

            ItemToEdit.AdresseId = selectedAdresse?.Id;

            // Called even when clientInfo is null, for example when the site has no client.
            ItemToEdit.SetClientInfos(clientInfo, selectedAdresse);
        }

        RefreshCommandsState();

        await LoadSelectedClientAsync(ItemToEdit);
        UpdateSelectedClientName();

        _isSelectingSiteAdresse = false;
    }
}
