/*
 * Fills the invoice being edited with its client, billing address and site.
 * LoadSelectedClientByIdAsync fetches the full client, picks an address, writes the formatted
 * header and the address id, then refreshes the selections. LoadSelectedSiteByIdAsync copies a
 * site's details onto the invoice before the same refresh. Both hold IsBusy true while they run
 * and reset it in finally, even when a service call throws. LoadSelectedClientAsync is the shared
 * last step that turns the stored client and site ids into SelectedClient and SelectedSite.
 */
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using MapsterMapper;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
{
    /// <summary>
    /// Each lookup runs only when its id is set; a set id with no match sets the selection to null.
    /// </summary>
    private async Task LoadSelectedClientAsync(BFactureToEdit data)
    {
        if (data.ClientId != null)
        {
            var clientResult = await _service.Clients_SearchAsync(new ClientSearchRequest
                    {
                        PageSize = Int32.MaxValue,
                        CompanyId = data.CompanyId ?? _accountStore.CurrentCompanyId,
                        ClientIdsToSearch = new List<int>()
                    {
                        data.ClientId.Value
                    },

                    }, default);

            // Null when any level of the result is null or no item came back, which then also
            // clears ChorusCodeService below.
            data.SelectedClient = clientResult?.Data?.Items?.FirstOrDefault();

            if (ItemToEdit != null)
            {
                // Written to ItemToEdit, not to data; the two are the same object when called from
                // the methods below.
                ItemToEdit.ChorusCodeService = data.SelectedClient?.Code_Service;
            }
        }
        if (data.SiteId != null)
        {
            var siteResult = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest()
            {
                SitesIdsToSearch = new List<int>()
                    {
                        data.SiteId.Value
                    },
            }, default);
            data.SelectedSite = siteResult?.Data?.Items?.FirstOrDefault();
        }
    }
    private async Task LoadSelectedClientByIdAsync()
    {
        if (ItemToEdit?.ClientId != null)
        {
            IsBusy = true;
            try
            {
                var clientResult = await _service.Client_GetForEditAsync(ItemToEdit.ClientId.Value);

                // On a failed or empty result nothing on the invoice changes and the client and
                // site are not refreshed.
                if (clientResult?.IsSuccess == true && clientResult.Data != null)
                {
                    var fullClient = clientResult.Data;
                    BClientAdresseToEdit? selectedAdresse = null;
                    if (ItemToEdit.AdresseId != null && fullClient.Adresses != null)
                    {
                        selectedAdresse = fullClient.Adresses.FirstOrDefault(o => o.Id == ItemToEdit.AdresseId.Value);
                    }

                    // Fallback order when the stored address is missing: a single invoice default,
                    // then a single contractor default, then a lone address, else the user's
                    // choice. Example: three addresses, two marked IsDefautFacture and one
                    // IsDefautContractant, give an invoice count of 2, so the contractor default
                    // is taken.
                    if (selectedAdresse == null && fullClient.Adresses?.Any() == true)
                    {
                        if (fullClient.Adresses.Count(o => o.IsDefautFacture) == 1)
                        {
                            selectedAdresse = fullClient.Adresses.FirstOrDefault(o => o.IsDefautFacture);
                        }
                        else if (fullClient.Adresses.Count(o => o.IsDefautContractant) == 1)
                        {
                            selectedAdresse = fullClient.Adresses.FirstOrDefault(o => o.IsDefautContractant);
                        }
                        else if (fullClient.Adresses.Count == 1)
                        {
                            selectedAdresse = fullClient.Adresses.First();
                        }
                        else
                        {
                            AdresseSelectViewModel viewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, fullClient.Adresses.Select(o => o.Adresse).ToList());
                            // Closing the dialog without a choice returns null, so the address,
                            // header and AdresseId stay as they were.
                            BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(viewModel, null, null);

                            if (chosenAddr != null)
                            {
                                // The returned address is looked up among the objects that were
                                // handed to the dialog.
                                selectedAdresse = fullClient.Adresses.FirstOrDefault(o => o.Adresse == chosenAddr);
                            }
                        }
                    }
                    if (selectedAdresse != null && selectedAdresse.Adresse != null)
                    {
                        // Created with an empty list only to reuse its address formatting.
                        AdresseSelectViewModel adresseSelect = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, new List<BAdresseToEdit>());
                        ItemToEdit.ClientEntete = adresseSelect.GetFormattedAdresse(selectedAdresse.Adresse);
                        ItemToEdit.AdresseId = selectedAdresse.Id;
                    }
                    // Runs after AdresseId is set, so the refresh works from the final ids on the
                    // invoice.
                    await LoadSelectedClientAsync(ItemToEdit);
                    UpdateSelectedClientName();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
    private async Task LoadSelectedSiteByIdAsync()
    {
        if (ItemToEdit?.SiteId != null)
        {
            IsBusy = true;
            try
            {
                var siteResult = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest()
                {
                    SitesIdsToSearch = new List<int>()
                        {
                            ItemToEdit.SiteId.Value
                        },
                }, default);
                // Exactly one site must come back; zero or several leave the invoice unchanged.
                if (siteResult?.IsSuccess == true && siteResult.Data != null && siteResult.Data.Items != null && siteResult.Data.Items.Count == 1)
                {
                    var site = siteResult.Data.Items.First();

                    ItemToEdit.SetSiteInfos(site);
                    // The client lookup uses whatever client and site ids SetSiteInfos left on the
                    // invoice.
                    await LoadSelectedClientAsync(ItemToEdit);
                    UpdateSelectedClientName();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
