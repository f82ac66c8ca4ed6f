/*
 * Reacts to a site being picked on a quote that is being edited. Clearing the selection blanks the
 * site fields. Choosing a site stores it, copies its details when it differs from the current one
 * and, when the site has a client, fetches that client for editing. The fetched client's addresses
 * then fill the contracting and billing parties, but only for a party whose client id and address
 * id are both still empty. A flag is set for the whole update so that any nested call returns at
 * once, and it is cleared in a finally block even if the fetch or a dialog throws.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Lists;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
    {
        public async Task OnSelectedItemChangeAsync(SiteToList selectedSite)
        {
            // Returns early while an earlier call is still running, because the flag is set below.
            // This stops property changes raised by the assignments in this method from starting a
            // second pass.
            if (_isSelectingAdresse || ItemToEdit == null)
                return;

            if (selectedSite == null)
            {
                ItemToEdit.SiteId = null;
                ItemToEdit.SiteEntete = null;
                ItemToEdit.SelectedSite = null;
                RefreshCommandsState();
            }
            else
            {
                _isSelectingAdresse = true;
                try
                {
                    // A null SiteId is compared as -1. So the first pick of site 12 on an empty
                    // quote counts as a change, while picking the current site again keeps the
                    // existing SiteEntete and site details.
                    bool isSiteSelectionChanged = selectedSite.Id != (ItemToEdit.SiteId ?? -1);

                    ItemToEdit.SiteId = selectedSite.Id;
                    ItemToEdit.SelectedSite = selectedSite;

                    if (isSiteSelectionChanged)
                    {
                        ItemToEdit.SiteEntete = null;
                        ItemToEdit.SetSiteInfos(selectedSite);
                    }

                    BClientToEdit? client = null;
                    List<BClientAdresseToEdit>? clientAdresses = null;
                    // With no client id on the site, or when the API returns no data, client and
                    // clientAdresses stay null. The blocks below still set the party's client id
                    // and pass nulls to SetClientInfos.
                    if (selectedSite.Client_Id != null)
                    {
                        var apiResult = await _service.Client_GetForEditAsync(selectedSite.Client_Id.Value);
                        if (apiResult != null && apiResult.Data != null)
                        {
                            client = apiResult.Data;
                            clientAdresses = client.Adresses;
                        }
                    }

                    // Contractant
                    if ((ItemToEdit.ClientId_Contractant == null) && (ItemToEdit.AdresseId_Contractant == null))
                    {
                        // Only reached when both contracting fields are empty, so a contracting
                        // party that is already set is never overwritten by a site change.
                        ItemToEdit.ClientId_Contractant = selectedSite.Client_Id;

                        BClientAdresseToEdit? adresseContractant = null;

                        if (clientAdresses is not null)
                        {
                            // A single address is taken directly. Otherwise the one address
                            // flagged as default contractant is taken, if there is exactly one.
                            // With zero or several defaults, or an empty list, the user picks in a
                            // dialog; for example, three addresses with two defaults open the
                            // dialog.
                            if (clientAdresses.Count() == 1)
                            {
                                adresseContractant = clientAdresses.First();
                            }
                            else if (clientAdresses.Count(o => o.IsDefautContractant) == 1)
                            {
                                adresseContractant = clientAdresses.FirstOrDefault(o => o.IsDefautContractant);
                            }
                            else
                            {
                                var adresseSelectViewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, clientAdresses);
                                await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(adresseSelectViewModel);
                                // The dialog is awaited, so Result is read only after it closes. A
                                // null result leaves AdresseId_Contractant null below.
                                adresseContractant = adresseSelectViewModel.Result;
                            }
                        }

                        ItemToEdit.AdresseId_Contractant = adresseContractant?.Id;
                        ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Contractant, client, adresseContractant);
                        adresseContractant = null;
                    }

                    // Facturé
                    if ((ItemToEdit.ClientId_Facture == null) && (ItemToEdit.AdresseId_Facture == null))
                    {
                        // Same rule as for the contracting party, applied on its own with the
                        // billing default flag, so one site change can open the selection dialog
                        // twice.
                        ItemToEdit.ClientId_Facture = selectedSite.Client_Id;

                        BClientAdresseToEdit? adresseFacture = null;

                        if (clientAdresses is not null)
                        {
                            if (clientAdresses.Count() == 1)
                            {
                                adresseFacture = clientAdresses.First();
                            }
                            else if (clientAdresses.Count(o => o.IsDefautFacture) == 1)
                            {
                                adresseFacture = clientAdresses.FirstOrDefault(o => o.IsDefautFacture);
                            }
                            else
                            {
                                var adresseSelectViewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, clientAdresses);
                                await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(adresseSelectViewModel);
                                adresseFacture = adresseSelectViewModel.Result;
                            }
                        }

                        ItemToEdit.AdresseId_Facture = adresseFacture?.Id;
                        ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Facture, client, adresseFacture);
                        adresseFacture = null;
                    }

                    // Runs after both parties are set, so command states and the loaded client
                    // reflect the final values. It stays inside the try, so the flag still blocks
                    // re-entry while LoadSelectedClientAsync is awaited.
                    RefreshCommandsState();
                    await LoadSelectedClientAsync(ItemToEdit);
                    UpdateSelectedClientName();
                }
                finally
                {
                    // Cleared even when an exception escapes, otherwise every later site selection
                    // would be ignored.
                    _isSelectingAdresse = false;
                }

                client = null;
                clientAdresses = null;
            }
        }
    }
}
