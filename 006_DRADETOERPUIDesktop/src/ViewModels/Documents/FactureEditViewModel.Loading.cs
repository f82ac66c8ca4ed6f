/*
 * Loads the invoice for the edit form and prepares it for editing. OnLoadAsync first refills the
 * VAT list for the current company, then takes one of two paths. An existing id is fetched from
 * the service; when duplicating or making a credit note, the invoice is stripped of its
 * identifiers, status and external links so it saves as a new document. Without an id, a new or
 * preset invoice gets legal notes, payment terms, dates and client/site addresses filled in. Both
 * paths end by loading general and article attachments for whatever invoice resulted.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using DRADETO.ERP.UI.Shared.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

/// <summary> ViewModel représentant un formulaire d'édition de facture en cours d'utilisation dans l'UI</summary>
internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
{
    /// <summary>
    /// Returns the prepared invoice, or null when an existing invoice was requested but the service
    /// gave no usable result.
    /// </summary>
    private async Task<BFactureToEdit?> OnLoadAsync()
    {
        BFactureToEdit? data = null;

        // The list is emptied before the search, so a failed or empty VAT search leaves no VATs
        // from an earlier load.
        AvailableVats.Clear();
        var vatResponse = await _service.Vat_SearchAsync(new VatSearchRequest { CompanyId = _accountStore.CurrentCompanyId });
        if (vatResponse?.Data?.Items != null)
        {
            foreach (var vat in vatResponse.Data.Items)
            {
                AvailableVats.Add(vat);
            }
        }

        if (ItemToEdit?.Id != null)
        {
            var result = await _service.Facture_GetForEditAsync(ItemToEdit.Id.Value);
            // Both checks must pass. Otherwise data stays null and the form keeps its previous
            // item, while the VAT list has already been refreshed.
            if (result?.Data is { } facture && HandleApiResult(result))
            {
                // Totals are recomputed from the loaded lines before any of the copy resets below
                // change the invoice.
                facture.RefreshCalculs();

                // Duplication is tested first, so if both flags were set the copy would stay an
                // invoice rather than become a credit note.
                if (_isDuplicate)
                {
                    // --- Logique spécifique pour la DUPLICATION ---
                    facture.Id = null;
                    facture.NumeroDocument = null;
                    facture.Statut = StatutFacture.EnAttente;
                    facture.StatutDate = null;
                    facture.DateDocument = DateTime.Today;
                    // Due date is today plus the company's default term. With no setting it is 30
                    // days after today.
                    facture.DateEcheance = DateTime.Today.AddDays(_accountStore?.FacturationSettings?.FactureEcheanceDefautJours ?? 30);
                    facture.MontantDejaPaye = 0;
                    facture.ExportId = null;        // Reset FK from original document export
                    facture.OriginalAppFileId = null; // Reset FK from original document
                    facture.FB_ID_F_FACTURE = null;
                    facture.ChorusIdFacture = null;
                    facture.ChorusStatut = null;
                    facture.SourceDevisId = null;

                    // Line ids and the parent id are cleared so every line saves as a new row of
                    // the new invoice instead of pointing back at the source one.
                    foreach (var ligne in facture.Lignes)
                    {
                        ligne.Id = null;
                        ligne.FactureId = null;
                        ligne.FB_ID_F_FACTURE_LIGNE = null;
                        ligne.SourceDevisLigneId = null;
                    }

                    // The VAT recap rows are detached the same way, so they are recreated with the
                    // copy.
                    foreach (var tvaRecap in facture.TableTva)
                    {
                        tvaRecap.Id = null;
                        tvaRecap.FactureId = null;
                    }

                    // Attachments are not carried over to the copy; the null-conditional call
                    // tolerates an invoice with no attachment list.
                    facture.Attachments?.Clear();
                }
                else if (_isCreditNoteFromInvoice)
                {
                    // --- Logique spécifique pour CRÉER AVOIR DEPUIS FACTURE ---
                    facture.Id = null;
                    facture.NumeroDocument = null;
                    // Only the document type changes; lines and amounts are copied as loaded.
                    // Unlike a duplicate, the due date is simply today.
                    facture.DocumentType = DocumentType.Avoir;
                    facture.DateDocument = DateTime.Today;
                    facture.DateEcheance = DateTime.Today;
                    facture.Statut = StatutFacture.EnAttente;
                    facture.StatutDate = null;
                    facture.MontantDejaPaye = 0;
                    facture.ExportId = null;
                    facture.OriginalAppFileId = null;
                    facture.FB_ID_F_FACTURE = null;
                    facture.ChorusIdFacture = null;
                    facture.ChorusStatut = null;
                    facture.SourceDevisId = null;

                    foreach (var ligne in facture.Lignes)
                    {
                        ligne.Id = null;
                        ligne.FactureId = null;
                        ligne.FB_ID_F_FACTURE_LIGNE = null;
                        ligne.SourceDevisLigneId = null;
                    }

                    foreach (var tvaRecap in facture.TableTva)
                    {
                        tvaRecap.Id = null;
                        tvaRecap.FactureId = null;
                    }

                    facture.Attachments?.Clear();
                }
                
                // The item is assigned before Title and Subtitle are raised, so their getters read
                // the newly loaded invoice.
                ItemToEdit = facture;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
                RefreshSubLists(facture);
                await LoadSelectedClientAsync(facture);
                UpdateSelectedClientName();
                // Read-only when the invoice is no longer in DRAFT state
                // OR when the current user lacks edit permission
                IsReadOnly = facture.Statut != StatutFacture.EnAttente || !CanUserEditFacture;
                FactureFilesVM.FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Facture;
                // For a duplicate or credit note the id is null here, so files stay unlinked until
                // the new document is saved.
                FactureFilesVM.FileLinkId = facture.Id;
                data = facture;
            }
        }
        else
        {
            // A preset unsaved item is reused; every default below fills only fields that are
            // still empty.
            var brandNewFacture = ItemToEdit ?? new BFactureToEdit();
            // Uses the preset CompanyId when it is positive, otherwise the current company,
            // otherwise 0. For example, a preset CompanyId of 0 falls back to the current company.
            var companyIdToSearch = brandNewFacture.CompanyId is int companyId && companyId > 0 ? companyId : _accountStore?.CurrentCompanyId ?? 0;
            var xSettings = await _service.CompanyFacturXSettings_GetAsync(companyIdToSearch);
            if (xSettings?.Data is { } companyXSettings)
            {
                // The company's Factur-X notes fill the three legal mentions only where the
                // invoice has none.
                if (string.IsNullOrEmpty(brandNewFacture.PenalitesRetard)) brandNewFacture.PenalitesRetard = companyXSettings.NoteIndemnite;
                if (string.IsNullOrEmpty(brandNewFacture.IndemniteRecouvrement)) brandNewFacture.IndemniteRecouvrement = companyXSettings.NoteFraisRecouvrement;
                if (string.IsNullOrEmpty(brandNewFacture.EscompteSiPaiementAnticipe)) brandNewFacture.EscompteSiPaiementAnticipe = companyXSettings.NoteEscompte;
            }
            else
            {
                // When no company settings are returned, fixed French legal texts are used
                // instead.
                if (string.IsNullOrEmpty(brandNewFacture.PenalitesRetard)) brandNewFacture.PenalitesRetard = "En cas de retard de paiement, des pénalités de retard au taux de 3 fois le taux d'intérêt légal seront appliquées (Art. L441-10 C. com.).";
                if (string.IsNullOrEmpty(brandNewFacture.IndemniteRecouvrement)) brandNewFacture.IndemniteRecouvrement = "Indemnité forfaitaire de recouvrement : 40€ (Art. L441-10 C. com.).";
                if (string.IsNullOrEmpty(brandNewFacture.EscompteSiPaiementAnticipe)) brandNewFacture.EscompteSiPaiementAnticipe = "Pas d'escompte pour paiement anticipé.";
            }

            if (string.IsNullOrEmpty(brandNewFacture.ConditionsReglement)) brandNewFacture.ConditionsReglement = "30 jours date de facture";
            if (!brandNewFacture.DateDocument.HasValue) brandNewFacture.DateDocument = DateTime.Today;
            // Same default term as for duplicates: the configured number of days, or 30.
            if (!brandNewFacture.DateEcheance.HasValue) brandNewFacture.DateEcheance = DateTime.Today.AddDays(_accountStore?.FacturationSettings?.FactureEcheanceDefautJours ?? 30);

            // Sub-lists are refreshed only for a preset item; a freshly created one has nothing to
            // show yet.
            if (ItemToEdit != null)
            {
                RefreshSubLists(ItemToEdit);
            }
            await LoadSelectedClientAsync(brandNewFacture);
            UpdateSelectedClientName();

            // Addresses are filled only for an unsaved invoice, from the preset client and site,
            // without asking; a billing address already given (an invoice made from a quote) is
            // kept. SelectedSiteChangedAsync fills the billing address only when the client left
            // none, so it runs after the client's.
            if (!brandNewFacture.Id.HasValue)
            {
                // The client is looked up only when no billing address exists yet, and is applied
                // with forceNoUI so the fill happens without prompts.
                if (brandNewFacture.ClientId.HasValue && !brandNewFacture.AdresseId.HasValue)
                {
                    var clientRes = await _service.Clients_SearchAsync(new ClientSearchRequest { CompanyId = _accountStore?.CurrentCompanyId, ClientIdsToSearch = new List<int> { brandNewFacture.ClientId.Value } }, default);
                    if (clientRes?.Data?.Items != null && clientRes.Data.Items.Any())
                    {
                        await SelectedClientChangedAsync(clientRes.Data.Items.First(), forceNoUI: true);
                    }
                }
                if (brandNewFacture.SiteId.HasValue)
                {
                    var siteRes = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest() { SitesIdsToSearch = new List<int> { brandNewFacture.SiteId.Value } }, default);
                    // Only the first site found is applied; an empty result leaves the site
                    // address untouched.
                    if (siteRes?.Data?.Items != null && siteRes.Data.Items.Any())
                    {
                        await SelectedSiteChangedAsync(siteRes.Data.Items.First(), forceNoUI: true);
                    }
                }
            }

            data = brandNewFacture;
        }

        // Attachments are loaded on both paths. On the existing-invoice path, data is still null
        // when the fetch failed.
        await LoadGeneralAttachmentsAsync(data);
        await LoadArticleAttachmentsAsync(data);

        return data;
    }
}
