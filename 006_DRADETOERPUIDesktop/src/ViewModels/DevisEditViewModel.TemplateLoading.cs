/*
 * Loads the quote edited by this view model and prepares the view's lists around it. It first
 * refills the VAT choices for the current company. If ItemToEdit has an Id, it fetches that quote,
 * optionally resets it as a new draft copy, and sets read-only state and file links. Otherwise it
 * completes the new quote from the site and client ids already on ItemToEdit and fills in default
 * dates and seller. Both paths end by loading the general and article attachments for the result.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.Shared.Model.Service.Base;
using DRADETO.ERP.Shared.Model.Service.Devis;
using DRADETO.ERP.Shared.Model.Service.Lot;
using DRADETO.ERP.UI.Desktop.Model;
using DRADETO.ERP.UI.Desktop.Model.Pdf;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Pdf;
using DRADETO.ERP.UI.Desktop.Views.ToSelect;
using DRADETO.ERP.UI.Desktop.Views.Windows.Pdf;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services.Pdf;
using DRADETO.ERP.UI.Shared.Services.Print;
using DRADETO.ERP.UI.Shared.Services.WebHooks;
using DRADETO.ERP.UI.Shared.ViewModels;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class DevisEditViewModel
        : ERPFormViewModelBase<BDevisToEdit>
    {
        /// <summary>
        /// Returns the loaded or newly prepared quote, or null when fetching an existing quote
        /// fails or HandleApiResult rejects the result.
        /// </summary>
        public async Task<BDevisToEdit?> LoadDataForTemplateAsync(int id)
        {
            BDevisToEdit? data = null;

            // The list is cleared before it is filled so repeated loads do not duplicate entries.
            // It stays empty when the search returns no items.
            AvailableVats.Clear();
            var vat_result = await _service.Vat_SearchAsync(new()
            {
                CompanyId = _accountStore.CurrentCompanyId,
            });
            if (vat_result?.Data?.Items is not null)
            {
                foreach (var vat in vat_result.Data.Items)
                {
                    AvailableVats.Add(vat);
                }
            }

            if (ItemToEdit?.Id != null)
            {
                var result = await _service.Devis_GetForEditAsync(ItemToEdit.Id.Value);
                if (result is not null && this.HandleApiResult(result) && result.Data is not null)
                {
                    var loaded = result.Data;
                    // Totals are recomputed on the data as received, before any duplication
                    // changes.
                    loaded.RefreshCalculs();

                    // Gestion de la duplication
                    if (this._isDuplicate)
                    {
                        // For a copy, the quote Id and every line Id are cleared so that saving
                        // creates new records. The copy becomes a draft dated today. Its validity
                        // is today plus the configured default days, or 30 days from today when no
                        // settings are available.
                        loaded.Id = null;
                        loaded.NumeroDevis = null;
                        loaded.Statut = StatutDevis.Brouillon;
                        loaded.DateDevis = System.DateTime.Today;
                        loaded.DateValidite = System.DateTime.Today.AddDays(_accountStore?.FacturationSettings?.DevisValiditeDefautJours ?? 30);
                        foreach (var exl in loaded.Lignes)
                        {
                            exl.Id = null;
                        }
                    }

                    RefreshSubLists(loaded);

                    await LoadSelectedClientAsync(loaded);
                    UpdateSelectedClientName();

                    // The quote is editable only while it is a draft and the user may edit quotes.
                    // A duplicate has just been reset to draft, so it is editable whenever the
                    // user has that right.
                    this.IsReadOnly = (loaded.Statut != StatutDevis.Brouillon || !this.CanUserEditDevis);

                    // Init FilesDocManager
                    DevisFilesVM.FileLinkType = FileLinkType.Devis;
                    // For a duplicate this is null, because the Id was cleared above.
                    DevisFilesVM.FileLinkId = loaded.Id;

                    data = loaded;
                }
            }
            else
            {
                this.ItemToEdit ??= new BDevisToEdit();
                if (this.ItemToEdit.SiteId is not null)
                {
                    var resultSite = await _service.Sites_SearchByIdsAsync(new() { SitesIdsToSearch = new() { this.ItemToEdit.SiteId.Value } });
                    if (resultSite is not null && resultSite.Data is not null
                        && this.HandleApiResult(resultSite)
                        && resultSite.Data.Items is not null
                        && resultSite.Data.Items.Any())
                    {
                        // Only the first site returned is used to select the address.
                        await SelectAdresseForSiteAsync(resultSite.Data.Items.First());
                    }
                }
                if (this.ItemToEdit.ClientId_Contractant is not null || this.ItemToEdit.ClientId_Facture is not null)
                {
                    // A missing id becomes 0 and duplicates are removed. For example, Contractant
                    // 12 with no Facture gives [12, 0], and both set to 12 gives [12].
                    var ids = new List<int>
                    {
                        this.ItemToEdit.ClientId_Contractant ?? 0,
                        this.ItemToEdit.ClientId_Facture ?? 0
                    }.Distinct().ToList();

                    ApiResult<ClientSearchByIdResponse>? searchResult = await _service.Clients_SearchByIdsAsync(new() { ClientsIdsToSearch = ids });
                    // Only IsSuccess is checked here; the result is not passed through
                    // HandleApiResult.
                    if (searchResult is not null && searchResult.IsSuccess && searchResult.Data is not null)
                    {
                        if (this.ItemToEdit.ClientId_Contractant is not null)
                        {
                            // Each client is matched by id in the response. A client that is not
                            // found stays unselected.
                            var clientContractant = searchResult.Data.Items?.FirstOrDefault(o => o.Id == this.ItemToEdit.ClientId_Contractant);
                            if (clientContractant != null)
                                await SelectClientAsync(BDevisToEdit.ClientInfoType.Contractant, clientContractant);
                        }
                        if (this.ItemToEdit.ClientId_Facture is not null)
                        {
                            var clientFacture = searchResult.Data.Items?.FirstOrDefault(o => o.Id == this.ItemToEdit.ClientId_Facture);
                            if (clientFacture != null)
                                await SelectClientAsync(BDevisToEdit.ClientInfoType.Facture, clientFacture);
                        }
                    }
                }

                data = this.ItemToEdit ?? new BDevisToEdit();
                // Defaults only fill values that are unset, so any values seeded on ItemToEdit are
                // kept.
                if (data.DateDevis == default)
                    data.DateDevis = System.DateTime.Today;
                if (data.DateValidite is null)
                    data.DateValidite = System.DateTime.Today.AddDays(_accountStore?.FacturationSettings?.DevisValiditeDefautJours ?? 30);
                if (data.SellerUserId is null)
                    data.SellerUserId = _accountStore?.CurrentUser?.Id;

                // When a contractant is known but no site is set, the site selection command is
                // started so a site can be chosen.
                if (data.ClientId_Contractant is not null && data.SiteId is null)
                    this.SelectSiteCommand?.ExecuteAsync(null);
            }

            // Initialiser les fichiers généraux (attachments) attachés au devis
            await LoadGeneralAttachmentsAsync(data);
            // Both attachment loads run after either branch and receive data, which is null if the
            // existing quote could not be loaded.
            await LoadArticleAttachmentsAsync(data);

            return data;
        }

    }
}
