using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.Shared.Tools;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Services;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MimeKit;
using Mapster;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    /// <summary>
    /// ViewModel pour l'édition d'une facture
    /// </summary>
    internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
    {

        #region Gestion des pièces jointes articles

        #region Commandes

        /// <summary>
        /// Rebuilds the list of attachments for the distinct articles used on the lines. Previous
        /// selection and merge choices are kept for saved invoices only.
        /// </summary>
        [RelayCommand]
        private async Task LoadArticleAttachmentsAsync(BFactureToEdit facture)
        {
            if (facture != null)
            {
                List<FactureAppFileToList> articleAttachments = new();
                // Lines without an article are ignored. An article used on several lines is
                // queried once.
                List<int>? articleIds = Lignes?.Where(o => o.ArticleId != null).Select(o => o.ArticleId!.Value).Distinct().ToList();
                // With no articles, or no lines, no search is made and the invoice ends up with an
                // empty attachment list.
                if (articleIds != null && articleIds.Any())
                {
                    ApiResult<ArticlesFileSearchResponse> res = await _service.ArticlesAppFile_SearchAsync(
                        new ArticlesFileSearchRequest()
                        {
                            ArticlesIds = articleIds
                        });
                    if (res != null && res.Data != null && res.Data.Items != null)
                    {
                        foreach (var item in res.Data.Items)
                        {
                            articleAttachments.Add(new FactureAppFileToList(item));
                        }
                    }
                }
                // Choices are carried over only when the invoice already has an id. A new invoice
                // keeps whatever defaults the newly built items have.
                if (facture.Id != null && facture.ArticleAttachments != null)
                {
                    foreach (var articleAttachment in articleAttachments)
                    {
                        FactureAppFileToList? existingAttachment = facture.ArticleAttachments.FirstOrDefault(o => o.Id == articleAttachment.Id);
                        if (existingAttachment != null)
                        {
                            articleAttachment.IsSelected = existingAttachment.IsSelected;
                            articleAttachment.IsMerged = existingAttachment.IsMerged;
                        }
                        else
                        {
                            // An attachment not present in the previous list starts unselected and
                            // unmerged.
                            articleAttachment.IsSelected = false;
                            articleAttachment.IsMerged = false;
                        }
                    }
                }
                // The whole list is replaced, so attachments of articles no longer on the invoice
                // disappear.
                facture.ArticleAttachments = articleAttachments;
            }
        }

        #endregion

        #endregion

        #region Chargement des données


        #endregion

        #region Synchronisation des données

        /// <summary>
        /// Copies the invoice lines and VAT rows into the bound collections and hooks each line for
        /// property changes. The collection observer is attached only after the lines are added, so
        /// filling the list does not fire the reorder, recalc and reload chain once per line.
        /// </summary>
        private void RefreshSubLists(BFactureToEdit facture)
        {
            Lignes.Clear();
            foreach (var lig in facture.Lignes)
            {
                Lignes.Add(lig);
                lig.PropertyChanged += OnLignePropertyChanged;
            }

            TableTva.Clear();
            foreach (var tva in facture.TableTva)
            {
                TableTva.Add(tva);
            }

            // Attacher l'observateur sur la collection
            Lignes.CollectionChanged += OnLignesCollectionChanged;

            // One recalculation at the end replaces the VAT rows just copied with freshly computed
            // ones.
            RecalculateTotals();
        }

        /// <summary>
        /// Keeps the per-line handler in step with the collection. Added lines are hooked and
        /// removed lines are unhooked, so edits on any current line retrigger totals.
        /// </summary>
        private void OnLignesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BFactureLigneToEdit item in e.NewItems) item.PropertyChanged += OnLignePropertyChanged;
            }
            if (e.OldItems != null)
            {
                foreach (BFactureLigneToEdit item in e.OldItems) item.PropertyChanged -= OnLignePropertyChanged;
            }

            // Order matters: lines are reordered first, then totals are recomputed (which also
            // renumbers), then the attachments are reloaded for the article set that is now
            // present.
            ReorderLignes();
            RecalculateTotals();
            LoadArticleAttachmentsCommand.Execute(ItemToEdit);
        }

        /// <summary>
        /// Async void because it is an event handler. Exceptions from the article call are not
        /// observed by any caller.
        /// </summary>
        private async void OnLignePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Si l'article change, recharger ses descriptifs pour avoir les dernières modifications
            if (sender is BFactureLigneToEdit ligne && e.PropertyName == nameof(BFactureLigneToEdit.SelectedArticle) && ligne.SelectedArticle != null)
            {
                var result = await _service.Article_GetForEditAsync(ligne.SelectedArticle.Id);
                if (result?.IsSuccess == true && result.Data != null)
                {
                    ligne.Descom = result.Data.Descom;
                    ligne.DescomClear = result.Data.DescomClear;
                }
            }

            // Only properties that feed the amounts or the numbering trigger a recalculation.
            // Other line edits do not.
            if (e.PropertyName == nameof(BFactureLigneToEdit.MontantHT) ||
                e.PropertyName == nameof(BFactureLigneToEdit.TauxTva) ||
                e.PropertyName == nameof(BFactureLigneToEdit.TauxRemise) ||
                e.PropertyName == nameof(BFactureLigneToEdit.RemiseMontant) ||
                e.PropertyName == nameof(BFactureLigneToEdit.LineLevelText) ||
                e.PropertyName == nameof(BFactureLigneToEdit.PrixUnitaireHT) ||
                e.PropertyName == nameof(BFactureLigneToEdit.AvancementPrct) ||
                e.PropertyName == nameof(BFactureLigneToEdit.Quantite))
            {
                RecalculateTotals();
            }

            // A change of article id alters the set of article attachments, so the list is
            // reloaded.
            if (e.PropertyName == nameof(BFactureLigneToEdit.ArticleId))
            {
                LoadArticleAttachmentsCommand.Execute(ItemToEdit);
            }
        }

        /// <summary>
        /// Rebuilds the outline numbering of every line in list order, for example "1", "1.1",
        /// "1.2", "2". Each level 0 to 9 has its own counter. A counter restarts at zero whenever a
        /// shallower line is met.
        /// </summary>
        private void RefreshLevelsTexts()
        {
            if (Lignes == null) return;

            // Garder trace des numéros par niveau (0-based -> 0 to 9)
            string[] currentNumbers = new string[10];
            int[] counters = new int[10];

            // LineIndex and NumeroLigne are always the 1-based position in Lignes, whatever the
            // outline text says.
            for (int i = 0; i < Lignes.Count; i++)
            {
                var ligne = Lignes[i];
                ligne.LineIndex = i + 1;
                ligne.NumeroLigne = i + 1;

                int level = ligne.LineLevel;
                // Levels are clamped to 0–9 so that they always index the ten-slot arrays. A level
                // of 12 is numbered as level 9.
                if (level < 0) level = 0;
                if (level >= 10) level = 9;

                // Réinitialiser les compteurs des niveaux plus profonds
                for (int j = level + 1; j < 10; j++)
                {
                    counters[j] = 0;
                }

                // Construire le préfixe parent
                string parentPrefix = "";
                // The prefix is the text last recorded for the level above, whether generated or
                // typed by the user. If no line of that level came earlier, the slot is null and
                // the prefix is just ".", giving ".1".
                if (level > 0)
                {
                    parentPrefix = currentNumbers[level - 1] + ".";
                }

                // Incrémenter le compteur pour ce niveau
                int curr = counters[level] + 1;
                string generatedText = parentPrefix + curr.ToString();

                // Mise à jour de LineLevelText et IsLineLevelTextOverridden
                if (string.IsNullOrEmpty(ligne.LineLevelText) || ligne.LineLevelText == generatedText)
                {
                    ligne.IsLineLevelTextOverridden = false;
                }
                else
                {
                    ligne.IsLineLevelTextOverridden = true;
                }

                // An overridden text still becomes the parent prefix for the lines below it. For
                // example, "A" is followed by children "A.1", "A.2". The level counter is not
                // advanced, so the next generated sibling reuses the number the overridden line
                // would have taken.
                if (ligne.IsLineLevelTextOverridden)
                {
                    currentNumbers[level] = ligne.LineLevelText ?? generatedText;
                }
                else
                {
                    ligne.LineLevelText = generatedText;
                    currentNumbers[level] = generatedText;
                    // The counter is advanced only for generated numbers.
                    counters[level] = curr;
                }
            }
        }

        /// <summary>
        /// Lines are renumbered before totals are computed, so the outline texts are current
        /// whenever totals change. A null ItemToEdit skips both steps.
        /// </summary>
        private void RecalculateTotals()
        {
            // Utiliser DocumentsCalculs pour centraliser les calculs
            if (ItemToEdit == null) return;

            RefreshLevelsTexts();

            // Only non-comment lines that have a unit price, a quantity and a VAT rate all set
            // take part in the totals. A line missing any of them adds nothing to the totals or to
            // the VAT table.
            var result = DocumentsCalculs.GetDocumentCalculs(
                Lignes
                .Where(l => !l.IsComment && l.PrixUnitaireHT.HasValue && l.Quantite.HasValue && l.TauxTva.HasValue)
                .Select(l => DocumentsCalculs.GetDocumentLineCalculs(
                    l.PrixUnitaireHT,
                    null,
                    l.Quantite,
                    l.RemiseMontant,
                    l.TauxTva,
                    l.AvancementPrct
                )).ToList(),
                ItemToEdit.MontantDejaPaye
            );

            // Mise à jour du modèle de données
            ItemToEdit.TotalHTAvantRemise = result.TotalHTAvantRemise;
            ItemToEdit.RemiseGlobaleMontant = result.RemiseGlobaleMontant;
            ItemToEdit.RemiseGlobalePrct = result.RemiseGlobalePrct;
            ItemToEdit.TotalHT = result.TotalHT;
            ItemToEdit.TotalTVA = result.TotalTVA;
            ItemToEdit.TotalTTC = result.TotalTTC;
            ItemToEdit.NetAPayer = result.NetAPayer;

            // The VAT summary is rebuilt from scratch on every recalculation, so rows typed
            // directly into TableTva do not survive.
            MiseAJourTableauTVA(result.TableauTva);
        }

        private void MiseAJourTableauTVA(IEnumerable<DocumentTVARecap> data)
        {
            TableTva.Clear();
            foreach (var row in data)
            {
                TableTva.Add(new BFactureTvaRecapToEdit
                {
                    Taux = row.Taux,
                    BaseHT = row.BaseHT,
                    MontantTva = row.MontantTVA,
                    CodeCategorie = "S" // Standard
                });
            }
        }

        /// <summary>
        /// Besides the name, this refreshes the CanExecute state of the client and site edit and
        /// refresh commands, which depend on ClientId and SiteId.
        /// </summary>
        private void UpdateSelectedClientName()
        {
            SelectedClientName = ItemToEdit?.SelectedClient?.Nom;
            EditClientCommand.NotifyCanExecuteChanged();
            RefreshClientCommand.NotifyCanExecuteChanged();
            EditSiteCommand.NotifyCanExecuteChanged();
            RefreshSiteCommand.NotifyCanExecuteChanged();
        }

        #endregion

        #region Sauvegarde

        /// <summary>
        /// Returns the new or existing id on success, and null when there is nothing to save, when
        /// the call fails, or when no id comes back.
        /// </summary>
        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit == null) return null;

            // Synchroniser les collections avant la sauvegarde
            ItemToEdit.Lignes = Lignes.ToList();
            ItemToEdit.TableTva = TableTva.ToList();

            // Appel au service de sauvegarde de la facture API spécifique
            var result = await _service.Facture_EditAsync(ItemToEdit);

            if (result != null && HandleApiResult(result))
            {
                if (result.Data is not null && result.Data.HasValue)
                {
                    ItemToEdit.Id = result.Data.Value;
                    // Once saved, the invoice is no longer treated as a duplicate or as a credit
                    // note made from an invoice. The saved site and contract become the new
                    // reference values.
                    _isDuplicate = false;
                    _isCreditNoteFromInvoice = false;
                    _initialSiteId = ItemToEdit.SiteId;
                    _initialContractId = ItemToEdit.ContractId;

                    // Mettre à jour l'état de la commande de sauvegarde (pour qu'elle ne soit plus grisée)
                    SaveCommand.NotifyCanExecuteChanged();

                    // Mettre à jour les FileLinkType/Id du ViewModel de gestion des fichiers
                    FactureFilesVM.FileLinkType = FileLinkType.Facture;
                    // Files added afterwards are linked to the saved invoice id.
                    FactureFilesVM.FileLinkId = result.Data.Value;

                    // Envoyer le message pour notifier la liste des changements
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BFactureToEdit>(ItemToEdit));
                    
                    return result.Data.Value;
                }
            }
            return null;
        }

        protected override void RefreshCommandsState()
        {
            base.RefreshCommandsState();
            
            // Commandes de l'onglet Détails
            ApplyGlobalAvancementCommand.NotifyCanExecuteChanged();
            AddLigneCommand.NotifyCanExecuteChanged();
            AddTitleLineCommand.NotifyCanExecuteChanged();
            DeleteLigneCommand.NotifyCanExecuteChanged();
            TransformToTitleLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
            TransformToNormalLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToNormalLineVisible));

            // Commandes de l'onglet PDF
            GenerateOnlyCommand.NotifyCanExecuteChanged();
            GenerateAndEmailCommand.NotifyCanExecuteChanged();
            GenerateAndOpenCommand.NotifyCanExecuteChanged();
            PrepareMailCommand.NotifyCanExecuteChanged();
            PrintPreviewCommand.NotifyCanExecuteChanged();

            // Commandes de l'onglet Entête (Client/Site)
            SelectClientCommand.NotifyCanExecuteChanged();
            CreateClientCommand.NotifyCanExecuteChanged();
            EditClientCommand.NotifyCanExecuteChanged();
            RefreshClientCommand.NotifyCanExecuteChanged();

            SelectSiteCommand.NotifyCanExecuteChanged();
            CreateSiteCommand.NotifyCanExecuteChanged();
            EditSiteCommand.NotifyCanExecuteChanged();
            RefreshSiteCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Détermine si la sauvegarde est possible
        /// </summary>
        protected override bool CanSave()
        {
            if (ItemToEdit == null) return false;
            // Saving is refused while the user may not edit the invoice, even if the base checks
            // pass.
            if (!CanUserEditFacture) return false; // Si le mois de la facture est clôturé
            return base.CanSave();
        }

        #endregion

        #region Actions

        private bool CanModify() => !IsReadOnly;

        [RelayCommand(CanExecute = nameof(CanModify))]
        private async Task SelectClientAsync()
        {
            if (ItemToEdit == null) return;

            // Afficher la vue de sélection des clients pour permettre à l'utilisateur de choisir un client
            ClientSelectViewModel clientsSelectVm = ActivatorUtilities.CreateInstance<ClientSelectViewModel>(App.CurrentApp.Services);
            ClientToList? selectedClient = await UI.ShowDialogAsync<ClientSelectView, ClientToList>(clientsSelectVm);
            if (selectedClient != null)
            {
                await SelectedClientIndexChangedAsync(selectedClient);
            }
        }





        [RelayCommand(CanExecute = nameof(CanModify))]
        private void CreateClient()
        {
            // Crée un nouveau client avec un nom par défaut et l'ID de la company
            BClientToEdit client = new BClientToEdit
            {
                CompanyId = _accountStore?.CurrentCompanyId ?? 0,
                Nom = "<Nouveau client>"
            };

            // Ouvre un nouveau formulaire d'édition de client
            ClientEditViewModel editVM = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, client);
            UI.OpenWindow<ClientEditView, object>(editVM);
        }

        private bool CanEditClient()
        {
            // Editing needs a positive client id, while refreshing only needs a non-null one.
            return ItemToEdit?.ClientId > 0 && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanEditClient))]
        private void EditClient()
        {
            if (ItemToEdit?.ClientId is null) return;

            ClientEditViewModel editVM = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, new BClientToEdit { Id = ItemToEdit.ClientId });
            // The refresh runs as the callback after the client window closes, so edits made there
            // are pulled back into the invoice.
            UI.OpenWindow<ClientEditView, object>(
                editVM, 
                null,
                false,
                async () =>
                {
                    // Cette action est exécutée après la fermeture réussie de la fenêtre d'édition du client
                    await LoadSelectedClientByIdAsync();
                }
            );
        }

        [RelayCommand(CanExecute = nameof(CanRefreshClient))]
        private Task RefreshClientAsync() => LoadSelectedClientByIdAsync();

        private bool CanRefreshClient()
        {
            return ItemToEdit?.ClientId != null && !IsReadOnly;
        }



        [RelayCommand(CanExecute = nameof(CanModify))]
        private async Task SelectSiteAsync()
        {
            if (ItemToEdit == null) return;

            // Afficher la vue de sélection des sites pour permettre à l'utilisateur de choisir un site
            SiteSelectViewModel sitesSelectVm = ActivatorUtilities.CreateInstance<SiteSelectViewModel>(App.CurrentApp.Services);
            SiteToList? selectedSite = await UI.ShowDialogAsync<SiteSelectView, SiteToList>(sitesSelectVm);
            if (selectedSite != null)
            {
                await SelectedSiteChangedAsync(selectedSite);
            }
        }

        [RelayCommand(CanExecute = nameof(CanModify))]
        private void CreateSite()
        {
            // Crée un nouveau site avec un nom par défaut et l'ID de la company
            BSiteToEdit site = new BSiteToEdit
            {
                CompanyId = _accountStore?.CurrentCompanyId ?? 0,
                Nom_Site = "<Nouveau site>"
            };

            // Ouvre un nouveau formulaire d'édition de site
            SiteEditViewModel editVM = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, site);
            UI.OpenWindow<SiteEditView, object>(editVM);
        }

        private bool CanEditSite()
        {
            // Editing needs a positive site id, while refreshing only needs a non-null one.
            return ItemToEdit?.SiteId > 0 && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanEditSite))]
        private void EditSite()
        {
            if (ItemToEdit?.SiteId == null) return;

            SiteEditViewModel editVM = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, new BSiteToEdit { Id = ItemToEdit.SiteId.Value });
            UI.OpenWindow<SiteEditView, object>(
                editVM, 
                null,
                false,
                async () =>
                {
                    // Cette action est exécutée après la fermeture réussie de la fenêtre d'édition du site
                    await LoadSelectedSiteByIdAsync();
                }
            );
        }

        [RelayCommand(CanExecute = nameof(CanRefreshSite))]
        private Task RefreshSiteAsync() => LoadSelectedSiteByIdAsync();

        private bool CanRefreshSite()
        {
            return ItemToEdit?.SiteId != null && !IsReadOnly;
        }



        #endregion

        #region Actions - Aperçu / Emails

        /// <summary>
        /// The preview has no CanExecute guard, so it stays available when the invoice is
        /// read-only. The preview file is named from the document number, or "Facture" when there
        /// is none, for example "Facture_Preview.pdf".
        /// </summary>
        [RelayCommand]
        private async Task PrintPreviewAsync()
        {
            if (ItemToEdit == null) return;

            IsBusy = true;
            try
            {
                // Synchroniser les lignes avant l'impression
                ItemToEdit.Lignes = Lignes.ToList();
                ItemToEdit.TableTva = TableTva.ToList();

                var result = await _service.Facture_PrintPreviewAsync(ItemToEdit);
                if (result?.Data?.ReportData != null)
                {
                    _service.OpenByteArrayAsPdf((ItemToEdit.NumeroDocument ?? "Facture") + "_Preview.pdf", result.Data.ReportData);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Generation requires the same conditions as saving, and also that the form is not
        /// read-only.
        /// </summary>
        protected bool CanGenerate()
        {
            return ItemToEdit != null && !IsReadOnly && CanUserEditFacture && base.CanSave();
        }

        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateOnlyAsync()
        {
            await Facture_GenerateAsync(false, false);
        }

        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateAndEmailAsync()
        {
            await Facture_GenerateAsync(true, false);
        }

        [RelayCommand(CanExecute = nameof(CanGenerate))]
        private async Task GenerateAndOpenAsync()
        {
            await Facture_GenerateAsync(false, true);
        }

        private bool CanPrepareMail()
        {
            // Mail preparation needs a document number, so an invoice that has not been numbered
            // cannot be mailed.
            return ItemToEdit != null && !string.IsNullOrEmpty(ItemToEdit.NumeroDocument) && CanUserEditFacture;
        }

        #endregion
    }
}
