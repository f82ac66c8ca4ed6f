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

        // Autre version de LoadSelectedClientAsync : hors build, la version construite est dans FactureEditViewModel.ClientSiteLoading.cs
#if OTHER_VERSION
        /// <summary>
        /// Charge le client sélectionné
        /// </summary>
        private async Task LoadSelectedClientAsync(BFactureToEdit data)
        {
            // Does nothing for a missing client id or an id of zero or less.
            if (data.ClientId.HasValue && data.ClientId > 0)
            {
                // Vérifier si on a déjà les infos du client dans l'entité chargée pour éviter un appel API
                if (data.SelectedClient != null 
                    && data.SelectedClient.Id == data.ClientId 
                    && !string.IsNullOrEmpty(data.ClientAdresseText)
                    && data.SelectedClient.TypeClient != null)
                {
                    // On a déjà tout, on peut reconstituer le ClientToList minimal pour l'UI si besoin,
                    // mais ici on veut juste mettre à jour les propriétés affichées.
                    
                    var clientFromEntity = new ClientToList
                    {
                        Id = data.ClientId, // Utiliser l'ID du client de la facture
                        Nom = data.SelectedClient.Nom,
                        FormeJuridique = data.SelectedClient.FormeJuridique,
                        Civility = data.SelectedClient.Civility,
                        TypeClient = data.SelectedClient.TypeClient
                    };

                    data.ClientName = clientFromEntity.GenerateClientName();
                    SelectedClientName = data.ClientName;
                    
                    // On construit la liste avec ce seul client pour l'UI
                    ClientsDispos.Clear();
                    ClientsDispos.Add(clientFromEntity);
                    OnPropertyChanged(nameof(ClientsDispos));

                    // Runs last, so SelectedClientName finally takes the name of
                    // ItemToEdit.SelectedClient and the client commands re-evaluate.
                    UpdateSelectedClientName();
                    return;
                }


                // Ne charger que le client sélectionné pour éviter un appel non nécessaire
                ApiResult<List<ClientToList>> res = await _service.ClientAppFile_SearchAsync(new ClientSearchRequest() { ClientId = data.ClientId.Value });
                // On an API failure the method stops and leaves the client list and names
                // untouched.
                if (!this.HandleApiResult(res)) return;
                // The list is cleared only after a successful call, so a failed call keeps the
                // previous entries.
                ClientsDispos.Clear();
                if (res.Data != null && res.Data.Any())
                {
                    foreach (var item in res.Data)
                    {
                        ClientsDispos.Add(item);
                    }

                    // Mettre à jour les propriétés d'affichage depuis la liste chargée
                    var loadedClientFromList = ClientsDispos.FirstOrDefault(c => c.Id == data.ClientId);
                    if (loadedClientFromList != null)
                    {
                        // Assurez-vous d'avoir le nom complet du client pour l'affichage dans le DataGridComboBoxColumn
                        // Même si le ComboBox n'est pas encore créé pour les lignes de facture,
                        // cela prépare le terrain.
                        data.ClientName = loadedClientFromList.GenerateClientName();
                        SelectedClientName = data.ClientName; // Pour la confirmation de suppression
                    }
                    else
                    {
                        // Si le client n'est pas trouvé (peut arriver si le client a été supprimé après la création de la facture)
                        data.ClientName = "Client inconnu";
                        SelectedClientName = "Client inconnu";
                    }
                    OnPropertyChanged(nameof(ClientsDispos)); // Notifier que la liste est mise à jour
                }
                else
                {
                    // Le client spécifié n'a pas été trouvé
                    data.ClientName = "Client inconnu";
                    SelectedClientName = "Client inconnu";
                }

                // This overwrites the names set above with ItemToEdit.SelectedClient.Nom, or with
                // null when no client object is loaded.
                UpdateSelectedClientName();
            }
        }
#endif

        #endregion

        #region Synchronisation des données

        /// <summary>
        /// Copies the invoice lines and VAT rows into the bound collections and hooks each line once
        /// for property changes. The collection observer is detached while the lines are added and
        /// attached once after, so filling the list does not fire the reorder, recalc and reload
        /// chain once per line, and a reload does not hook it twice.
        /// </summary>
        private void RefreshSubLists(BFactureToEdit facture)
        {
            Lignes.CollectionChanged -= OnLignesCollectionChanged;
            Lignes.Clear();
            foreach (var lig in facture.Lignes)
            {
                Lignes.Add(lig);
                lig.PropertyChanged -= OnLignePropertyChanged;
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
        /// Keeps the per-line handler in step with the collection. Added lines are hooked once (the
        /// add commands hook them too) and removed lines are unhooked, so edits on any current line
        /// retrigger totals.
        /// </summary>
        private void OnLignesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (BFactureLigneToEdit item in e.OldItems) item.PropertyChanged -= OnLignePropertyChanged;
            }
            if (e.NewItems != null)
            {
                foreach (BFactureLigneToEdit item in e.NewItems) { item.PropertyChanged -= OnLignePropertyChanged; item.PropertyChanged += OnLignePropertyChanged; }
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

        // Dernier numéro généré pour chaque ligne
        private readonly Dictionary<BFactureLigneToEdit, string> _generatedLevelTexts = new();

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
                if (string.IsNullOrEmpty(ligne.LineLevelText) || ligne.LineLevelText == generatedText
                    || (_generatedLevelTexts.TryGetValue(ligne, out string? previousText) && ligne.LineLevelText == previousText))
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
                    _generatedLevelTexts[ligne] = generatedText;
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
        /// Besides the client and site names, this refreshes the CanExecute state of the client and
        /// site edit and refresh commands, which depend on ClientId and SiteId.
        /// </summary>
        private void UpdateSelectedClientName()
        {
            SelectedClientName = ItemToEdit?.SelectedClient?.Nom;
            SelectedSiteName = ItemToEdit?.SelectedSite?.Nom_Site;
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
            // The quote buttons follow the source quote set by "Choisir un devis" or the load.
            SelectDevisCommand.NotifyCanExecuteChanged();
            ShowDevisCommand.NotifyCanExecuteChanged();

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
                await SelectedClientChangedAsync(selectedClient);
            }
        }


        // Autre version (sélection de l'adresse client) : hors build, la version construite est SelectedClientChangedAsync (FactureEditViewModel.ClientSiteSelection.cs)
#if OTHER_VERSION
        /// <summary>
        /// Gère la sélection de l'adresse pour un client donné.
        /// Cette logique permet de retrouver l'ID du client sélectionné et de mettre à jour les propriétés de la facture en conséquence.
        /// Elle prend en compte les cas où le client n'a qu'une seule adresse ou plusieurs adresses de facturation.
        /// </summary>
        /// <param name="selectedClient">Le client dont on veut récupérer l'adresse</param>
        /// <param name="forceNoUI">Si vrai, ne pas afficher l'UI de sélection d'adresse, prendre la première adresse. (Utile pour le chargement initial)</param>
        private async Task SelectAdresseForClientAsync(ClientToList selectedClient, bool forceNoUI = false)
        {
            if (ItemToEdit == null) return;

            // A null client sends the user back to client selection instead of failing.
            if (selectedClient is null)
            {
                // Le client passé en paramètre est nul, illogique. On ne peut pas continuer, 
                // on re-sélectionne un client pour l'utilisateur.
                await SelectClientAsync();
                return;
            }

            // Recherche des adresses de facturation actives pour le client sélectionné
            ApiResult<List<AdresseToList>> apiRes = await _service.AdresseForClientAppFile_SearchAsync(
                new AdresseSearchRequest(){
                    ClientId = selectedClient.Id,
                    Services = new List<ServicesFile>() { DRADETO.ERP.Shared.Model.Enums.Enums.ServicesFile.Facturation },
                    IsActive = true,
                    IsDelete = false
                });
            // An API failure also reopens client selection, so the user stays in the select loop
            // until they cancel or it succeeds.
            if (!HandleApiResult(apiRes)) 
            {
                await SelectClientAsync();
                return;
            }

            if (apiRes.IsSuccess && apiRes.Data != null && apiRes.Data.Any())
            {
                // On récupère l'adresse de facturation par défaut si défini, sinon la première trouvée
                AdresseToList? selectedAdresse = apiRes.Data.FirstOrDefault(a => a.IsDefaultFacturation) ?? apiRes.Data.FirstOrDefault();

                if (apiRes.Data.Count > 1 && forceNoUI == false)
                {
                    // On demande à l'utilisateur de confimer l'adresse du client dans une vue dédiée
                    AdresseSelectViewModel adresseSelectVm = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services);
                    AdresseSelectResult? adresse = await UI.ShowDialogAsync<AdresseSelectView, AdresseSelectResult>(adresseSelectVm);
                    if (adresse != null)
                    {
                        selectedAdresse = adresse.Adresse;
                    }
                    else
                    {
                        selectedAdresse = null;
                    }
                }
                // A null here means the dialog was cancelled. ClientId and addresses keep their
                // previous values.
                if (selectedAdresse == null)
                {
                    return; // L'utilisateur a annulé la sélection
                }

                // On met à jour les propriétés clés de la facture "persistable"
                ItemToEdit.ClientId = selectedClient.Id;
                ItemToEdit.AdresseFacturationId = selectedAdresse.Id;

                // Mise à jour de l'objet client en mémoire pour l'UI. C'est ici que se fait le lien
                // entre la sélection dans la liste et ce que voit l'utilisateur.
                ItemToEdit.SelectedClient = new BClientToEdit
                {
                    Id = selectedClient.Id,
                    Nom = selectedClient.Nom
                };

                // Mettre à jour les propriétés d'affichage de l'adresse
                BClientToEdit c = ItemToEdit.SelectedClient;
                c.FacturationId = selectedAdresse.Id;
                c.FacturationRefExterneClient = selectedAdresse.RefExterneClient;
                c.FacturationAdresseTitle = selectedAdresse.AdresseTitle;
                c.FacturationAdresseNom = selectedAdresse.AdresseNom;
                c.FacturationAdressePrenom = selectedAdresse.AdressePrenom;
                c.FacturationAdresseCompNom = selectedAdresse.AdresseCompNom;
                c.FacturationContactEntreprise = selectedAdresse.ContactEntreprise;
                c.FacturationContactEntrepriseId = selectedAdresse.ContactEntrepriseId;
                c.FacturationAdresseComp = selectedAdresse.AdresseComp;
                c.FacturationAdresseBP = selectedAdresse.AdresseBP;
                c.FacturationCodePostal = selectedAdresse.CodePostal;
                c.FacturationVille = selectedAdresse.Ville;
                c.FacturationRegion = selectedAdresse.Region;
                c.FacturationCountry = selectedAdresse.Country;
                c.FacturationInfoLivraison = selectedAdresse.InfoLivraison;
                c.FacturationEmail = selectedAdresse.Email;
                c.FacturationTel1 = selectedAdresse.Tel1;
                c.FacturationTel2 = selectedAdresse.Tel2;
                c.FacturationFax = selectedAdresse.Fax;
                c.FacturationEntity_Phone1 = selectedAdresse.EntityPhone1;
                c.FacturationEntity_Phone2 = selectedAdresse.EntityPhone2;
                c.FacturationEntity_Fax = selectedAdresse.EntityFax;
                c.FacturationEntity_Email = selectedAdresse.EntityEmail;
                c.FacturationIsActive = selectedAdresse.IsActive;
                c.FacturationIsDefault = selectedAdresse.IsDefaultFacturation;

                // Notifier le message pour l'utilisateur
                Messenger.Send(this, Token.Notification.Value, new NotificationMessage(CompanyModuleMessages.CLIENT_CHARGE, "INFO", null));
            }
            else
            {
                // Le client n'a pas d'adresse de facturation valide, on notifie l'utilisateur
                Messenger.Send(this, Token.Notification.Value, new NotificationMessage(CompanyModuleMessages.CLIENT_AUCUNE_ADRESSE_FACTURATION, "WARNING", null));
                // On reset les données du client pour forcer une nouvelle sélection valide
                ItemToEdit.ClientId = null;
                ItemToEdit.AdresseFacturationId = null;
                ItemToEdit.SelectedClient = null;
            }

            // Forcer la mise à jour des CanExecute des commandes
            EditClientCommand.NotifyCanExecuteChanged();
            RefreshClientCommand.NotifyCanExecuteChanged();
        }
#endif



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

        // Autres versions de RefreshClientAsync et SelectAdresseForSiteAsync : hors build, les versions construites sont LoadSelectedClientByIdAsync (.ClientSiteLoading.cs) et SelectedSiteChangedAsync (.ClientSiteSelection.cs)
#if OTHER_VERSION
        [RelayCommand(CanExecute = nameof(CanRefreshClient))]
        private async Task RefreshClientAsync()
        {
            if (ItemToEdit?.ClientId == null) return;

            // Afficher l'indicateur d'attente
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // The override cursor is reset in finally, so the cursor does not stay on wait
                // after an error.
                var result = await _service.Facture_RefreshClientInfosAsync(ItemToEdit.ClientId.Value);
                // Si le client ou l'adresse de facturation ont changé, mettre à jour les propriétés de la facture
                if(result.IsSuccess && result.Data!= null)
                {
                    var clientRefresh = result.Data;
                    // Empêche de mettre à jour les champs non modifiés pour ne pas perdre les valeurs déjà saisies
                    if(ItemToEdit.SelectedClient == null) ItemToEdit.SelectedClient = new BClientToEdit();
                    if(clientRefresh.Nom != null && clientRefresh.Nom != ItemToEdit.SelectedClient.Nom)
                        ItemToEdit.SelectedClient.Nom = clientRefresh.Nom;
                    if(clientRefresh.AdresseFacturation?.Id != null && clientRefresh.AdresseFacturation?.Id != ItemToEdit.AdresseFacturationId)
                        ItemToEdit.AdresseFacturationId = clientRefresh.AdresseFacturation?.Id;
                    if(clientRefresh.SelectedClient?.FacturationRefExterneClient != null && clientRefresh.SelectedClient?.FacturationRefExterneClient != ItemToEdit.SelectedClient.FacturationRefExterneClient)
                        ItemToEdit.SelectedClient.FacturationRefExterneClient = clientRefresh.SelectedClient?.FacturationRefExterneClient;
                    if(clientRefresh.SelectedClient?.FacturationAdresseTitle != null && clientRefresh.SelectedClient?.FacturationAdresseTitle != ItemToEdit.SelectedClient.FacturationAdresseTitle)
                        ItemToEdit.SelectedClient.FacturationAdresseTitle = clientRefresh.SelectedClient?.FacturationAdresseTitle;
                    if(clientRefresh.SelectedClient?.FacturationAdresseNom != null && clientRefresh.SelectedClient?.FacturationAdresseNom != ItemToEdit.SelectedClient.FacturationAdresseNom)
                        ItemToEdit.SelectedClient.FacturationAdresseNom = clientRefresh.SelectedClient?.FacturationAdresseNom;
                    if(clientRefresh.SelectedClient?.FacturationAdressePrenom != null && clientRefresh.SelectedClient?.FacturationAdressePrenom != ItemToEdit.SelectedClient.FacturationAdressePrenom)
                        ItemToEdit.SelectedClient.FacturationAdressePrenom = clientRefresh.SelectedClient?.FacturationAdressePrenom;
                    if(clientRefresh.SelectedClient?.FacturationAdresseCompNom != null && clientRefresh.SelectedClient?.FacturationAdresseCompNom != ItemToEdit.SelectedClient.FacturationAdresseCompNom)
                        ItemToEdit.SelectedClient.FacturationAdresseCompNom = clientRefresh.SelectedClient?.FacturationAdresseCompNom;
                    if(clientRefresh.SelectedClient?.FacturationContactEntreprise != null && clientRefresh.SelectedClient?.FacturationContactEntreprise != ItemToEdit.SelectedClient.FacturationContactEntreprise)
                        ItemToEdit.SelectedClient.FacturationContactEntreprise = clientRefresh.SelectedClient?.FacturationContactEntreprise;
                    if(clientRefresh.SelectedClient?.FacturationContactEntrepriseId != null && clientRefresh.SelectedClient?.FacturationContactEntrepriseId != ItemToEdit.SelectedClient.FacturationContactEntrepriseId)
                        ItemToEdit.SelectedClient.FacturationContactEntrepriseId = clientRefresh.SelectedClient?.FacturationContactEntrepriseId;
                    if(clientRefresh.SelectedClient?.FacturationAdresseComp != null && clientRefresh.SelectedClient?.FacturationAdresseComp != ItemToEdit.SelectedClient.FacturationAdresseComp)
                        ItemToEdit.SelectedClient.FacturationAdresseComp = clientRefresh.SelectedClient?.FacturationAdresseComp;
                    if(clientRefresh.SelectedClient?.FacturationAdresseBP != null && clientRefresh.SelectedClient?.FacturationAdresseBP != ItemToEdit.SelectedClient.FacturationAdresseBP)
                        ItemToEdit.SelectedClient.FacturationAdresseBP = clientRefresh.SelectedClient?.FacturationAdresseBP;
                    if(clientRefresh.SelectedClient?.FacturationCodePostal != null && clientRefresh.SelectedClient?.FacturationCodePostal != ItemToEdit.SelectedClient.FacturationCodePostal)
                        ItemToEdit.SelectedClient.FacturationCodePostal = clientRefresh.SelectedClient?.FacturationCodePostal;
                    if(clientRefresh.SelectedClient?.FacturationVille != null && clientRefresh.SelectedClient?.FacturationVille != ItemToEdit.SelectedClient.FacturationVille)
                        ItemToEdit.SelectedClient.FacturationVille = clientRefresh.SelectedClient?.FacturationVille;
                    if(clientRefresh.SelectedClient?.FacturationRegion != null && clientRefresh.SelectedClient?.FacturationRegion != ItemToEdit.SelectedClient.FacturationRegion)
                        ItemToEdit.SelectedClient.FacturationRegion = clientRefresh.SelectedClient?.FacturationRegion;
                    if(clientRefresh.SelectedClient?.FacturationCountry != null && clientRefresh.SelectedClient?.FacturationCountry != ItemToEdit.SelectedClient.FacturationCountry)
                        ItemToEdit.SelectedClient.FacturationCountry = clientRefresh.SelectedClient?.FacturationCountry;
                    if(clientRefresh.SelectedClient?.FacturationInfoLivraison != null && clientRefresh.SelectedClient?.FacturationInfoLivraison != ItemToEdit.SelectedClient.FacturationInfoLivraison)
                        ItemToEdit.SelectedClient.FacturationInfoLivraison = clientRefresh.SelectedClient?.FacturationInfoLivraison;
                    if(clientRefresh.SelectedClient?.FacturationEmail != null && clientRefresh.SelectedClient?.FacturationEmail != ItemToEdit.SelectedClient.FacturationEmail)
                        ItemToEdit.SelectedClient.FacturationEmail = clientRefresh.SelectedClient?.FacturationEmail;
                    if(clientRefresh.SelectedClient?.FacturationTel1 != null && clientRefresh.SelectedClient?.FacturationTel1 != ItemToEdit.SelectedClient.FacturationTel1)
                        ItemToEdit.SelectedClient.FacturationTel1 = clientRefresh.SelectedClient?.FacturationTel1;
                    if(clientRefresh.SelectedClient?.FacturationTel2 != null && clientRefresh.SelectedClient?.FacturationTel2 != ItemToEdit.SelectedClient.FacturationTel2)
                        ItemToEdit.SelectedClient.FacturationTel2 = clientRefresh.SelectedClient?.FacturationTel2;
                    if(clientRefresh.SelectedClient?.FacturationFax != null && clientRefresh.SelectedClient?.FacturationFax != ItemToEdit.SelectedClient.FacturationFax)
                        ItemToEdit.SelectedClient.FacturationFax = clientRefresh.SelectedClient?.FacturationFax;
                    if(clientRefresh.SelectedClient?.FacturationEntity_Phone1 != null && clientRefresh.SelectedClient?.FacturationEntity_Phone1 != ItemToEdit.SelectedClient.FacturationEntity_Phone1)
                        ItemToEdit.SelectedClient.FacturationEntity_Phone1 = clientRefresh.SelectedClient?.FacturationEntity_Phone1;
                    if(clientRefresh.SelectedClient?.FacturationEntity_Phone2 != null && clientRefresh.SelectedClient?.FacturationEntity_Phone2 != ItemToEdit.SelectedClient.FacturationEntity_Phone2)
                        ItemToEdit.SelectedClient.FacturationEntity_Phone2 = clientRefresh.SelectedClient?.FacturationEntity_Phone2;
                    if(clientRefresh.SelectedClient?.FacturationEntity_Fax != null && clientRefresh.SelectedClient?.FacturationEntity_Fax != ItemToEdit.SelectedClient.FacturationEntity_Fax)
                        ItemToEdit.SelectedClient.FacturationEntity_Fax = clientRefresh.SelectedClient?.FacturationEntity_Fax;
                    if(clientRefresh.SelectedClient?.FacturationEntity_Email != null && clientRefresh.SelectedClient?.FacturationEntity_Email != ItemToEdit.SelectedClient.FacturationEntity_Email)
                        ItemToEdit.SelectedClient.FacturationEntity_Email = clientRefresh.SelectedClient?.FacturationEntity_Email;
                    if(clientRefresh.SelectedClient?.FacturationIsActive != null && clientRefresh.SelectedClient?.FacturationIsActive != ItemToEdit.SelectedClient.FacturationIsActive)
                        ItemToEdit.SelectedClient.FacturationIsActive = clientRefresh.SelectedClient?.FacturationIsActive;
                    if(clientRefresh.SelectedClient?.FacturationIsDefault != null && clientRefresh.SelectedClient?.FacturationIsDefault != ItemToEdit.SelectedClient.FacturationIsDefault)
                        ItemToEdit.SelectedClient.FacturationIsDefault = clientRefresh.SelectedClient?.FacturationIsDefault;
                }
            }
            finally
            {
                // Masquer l'indicateur d'attente
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Gère la sélection de l'adresse pour un site donné.
        /// </summary>
        /// <param name="selectedSite">Le site dont on veut récupérer l'adresse</param>
        /// <param name="forceNoUI">Si vrai, ne pas afficher l'UI de sélection d'adresse, prendre la première adresse. (Utile pour le chargement initial)</param>
        /// <param name="forceChange">Si vrai, mettre à jour l'adresse de livraison même si l'utilisateur a déjà saisi des adresses pour la facture</param>
        private async Task SelectAdresseForSiteAsync(SiteToList selectedSite, bool forceNoUI = false, bool forceChange = false)
        {
            if (ItemToEdit == null) return;

            if (selectedSite is null)
            {
                await SelectSiteAsync();
                return;
            }

            // Afficher l'attente curseur
            await UI.AwaitWaitCursor(async () =>
            {
                // Recherche des adresses de livraison actives pour le site sélectionné
                ApiResult<List<AdresseToList>> apiRes = await _service.AdresseForSiteAppFile_SearchAsync(
                    new AdresseSearchRequest()
                    {
                        SiteId = selectedSite.Id,
                        Services = new List<ServicesFile>() { DRADETO.ERP.Shared.Model.Enums.Enums.ServicesFile.Livraison },
                        IsActive = true,
                        IsDelete = false
                    });
                if (!HandleApiResult(apiRes))
                {
                    await SelectSiteAsync();
                    return;
                }

                if (apiRes.IsSuccess && apiRes.Data != null && apiRes.Data.Any())
                {
                    // On récupère l'adresse de livraison par défaut si défini, sinon la première trouvée
                    AdresseToList? selectedAdresse = apiRes.Data.FirstOrDefault(a => a.IsDefaultLivraison) ?? apiRes.Data.FirstOrDefault();

                    if (apiRes.Data.Count > 1 && forceNoUI == false)
                    {
                        // On demande à l'utilisateur de confirmer l'adresse du site dans une vue dédiée
                        AdresseSelectViewModel siteAdresseSelectVm = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services);
                        AdresseSelectResult? adresse = await UI.ShowDialogAsync<AdresseSelectView, AdresseSelectResult>(siteAdresseSelectVm);
                        if (adresse != null)
                        {
                            selectedAdresse = adresse.Adresse;
                        }
                        else
                        {
                            selectedAdresse = null;
                        }
                    }
                    // Cancelling keeps the previous site and delivery fields.
                    if (selectedAdresse == null)
                    {
                        return; // L'utilisateur a annulé la sélection ou personne sélectionnée
                    }

                    // On met à jour les propriétés clés de la facture "persistable"
                    ItemToEdit.SiteId = selectedSite.Id;
                    ItemToEdit.AdresseLivraisonId = selectedAdresse.Id;

                    // Lier explicitement l'objet de la collection à la facture
                    ItemToEdit.SelectedSite = selectedSite.Adapt<BSiteToEdit>();

                    // Mettre à jour les champs de l'adresse de livraison
                    ItemToEdit.AdresseLivraisonId = selectedAdresse.Id;
                    ItemToEdit.LivraisonRefExterneClient = selectedAdresse.RefExterneClient;
                    ItemToEdit.LivraisonInfo = selectedAdresse.InfoLivraison;
                    ItemToEdit.LivraisonEntiteNom = selectedAdresse.AdresseNom;
                    ItemToEdit.LivraisonEntitePrenom = selectedAdresse.AdressePrenom;
                    ItemToEdit.LivraisonEntiteCompNom = selectedAdresse.AdresseCompNom;
                    ItemToEdit.LivraisonContactEntrepriseId = selectedAdresse.ContactEntrepriseId;
                    ItemToEdit.LivraisonContactEntreprise = selectedAdresse.ContactEntreprise;
                    ItemToEdit.LivraisonEntiteRueComp = selectedAdresse.AdresseComp;
                    ItemToEdit.LivraisonEntiteBoitePostale = selectedAdresse.AdresseBP;
                    ItemToEdit.LivraisonEntiteCodePostal = selectedAdresse.CodePostal;
                    ItemToEdit.LivraisonEntiteVille = selectedAdresse.Ville;
                    ItemToEdit.LivraisonEntiteRegion = selectedAdresse.Region;
                    ItemToEdit.LivraisonEntiteCountry = selectedAdresse.Country;
                    ItemToEdit.LivraisonEntiteEmail = selectedAdresse.Email;
                    ItemToEdit.LivraisonEntiteTel = selectedAdresse.Tel1;
                    ItemToEdit.LivraisonEntiteFax = selectedAdresse.Fax;
                    ItemToEdit.LivraisonEntiteServicePhone1 = selectedAdresse.EntityPhone1;
                    ItemToEdit.LivraisonEntiteServicePhone2 = selectedAdresse.EntityPhone2;
                    ItemToEdit.LivraisonEntiteServiceFax = selectedAdresse.EntityFax;
                    ItemToEdit.LivraisonEntiteServiceEmail = selectedAdresse.EntityEmail;

                    // This only ever sets the flag to true. It happens when the invoice has no
                    // billing address yet, or when forceChange is requested, and an existing true
                    // value is never cleared here.
                    if (ItemToEdit.AdresseFacturationId == null || forceChange == true)
                    {
                        // Si l'adresse de facturation est vide, on utilise l'adresse de livraison comme adresse de facturation
                        ItemToEdit.LivraisonIsFacturation = true;
                    }

                    // Notifier le message pour l'utilisateur
                    Messenger.Send(this, Token.Notification.Value, new NotificationMessage(CompanyModuleMessages.SITE_CHARGE, "INFO", null));
                }
                else
                {
                    // Le site n'a pas d'adresse de livraison valide, on notifie l'utilisateur
                    Messenger.Send(this, Token.Notification.Value, new NotificationMessage(CompanyModuleMessages.SITE_AUCUNE_ADRESSE_LIVRAISON, "WARNING", null));
                    // On reset les données du site pour forcer une nouvelle sélection valide
                    ItemToEdit.SiteId = null;
                    ItemToEdit.AdresseLivraisonId = null;
                    ItemToEdit.SelectedSite = null;
                }
                EditSiteCommand.NotifyCanExecuteChanged();
                RefreshSiteCommand.NotifyCanExecuteChanged();
            });
        }
#endif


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

        // Autre version de RefreshSiteAsync : hors build, la version construite appelle LoadSelectedSiteByIdAsync (FactureEditViewModel.ClientSiteLoading.cs)
#if OTHER_VERSION
        [RelayCommand(CanExecute = nameof(CanRefreshSite))]
        private async Task RefreshSiteAsync()
        {
            if (ItemToEdit?.SiteId == null) return;

            // Afficher l'indicateur d'attente
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                var result = await _service.Facture_RefreshSiteInfosAsync(ItemToEdit.SiteId.Value);
                if(result.IsSuccess && result.Data != null)
                {
                    // The site is replaced by a copy mapped from the server data, not merged field
                    // by field as the client is. Delivery fields are therefore overwritten even
                    // with nulls.
                    var siteRefresh = result.Data.Adapt<BSiteToEdit>();
                    
                    // On met à jour explicitement l'objet de la collection de la facture
                    ItemToEdit.SelectedSite = siteRefresh;
                    
                    // Mise à jour du nom de l'adresse d'affichage
                    ItemToEdit.SelectedSite.Nom_Site = siteRefresh.Nom_Site ?? siteRefresh.Code_Site;

                    // On met aussi à jour les IDs clés
                    if(siteRefresh.LivraisonId != null)
                        ItemToEdit.AdresseLivraisonId = siteRefresh.LivraisonId;

                    // Mise à jour des champs d'adresse de livraison pour forcer le rafraîchissement de l'UI
                    ItemToEdit.LivraisonRefExterneClient = siteRefresh.LivraisonAdresseRefExterneClient;
                    ItemToEdit.LivraisonInfo = siteRefresh.LivraisonInfo;
                    ItemToEdit.LivraisonEntiteNom = siteRefresh.LivraisonEntiteNom;
                    ItemToEdit.LivraisonEntitePrenom = siteRefresh.LivraisonEntitePrenom;
                    ItemToEdit.LivraisonEntiteCompNom = siteRefresh.LivraisonEntiteCompNom;
                    ItemToEdit.LivraisonContactEntrepriseId = siteRefresh.LivraisonContactEntrepriseId;
                    ItemToEdit.LivraisonContactEntreprise = siteRefresh.LivraisonContactEntreprise;
                    ItemToEdit.LivraisonEntiteRueComp = siteRefresh.LivraisonEntiteRueComp;
                    ItemToEdit.LivraisonEntiteBoitePostale = siteRefresh.LivraisonEntiteBoitePostale;
                    ItemToEdit.LivraisonEntiteCodePostal = siteRefresh.LivraisonEntiteCodePostal;
                    ItemToEdit.LivraisonEntiteVille = siteRefresh.LivraisonEntiteVille;
                    ItemToEdit.LivraisonEntiteRegion = siteRefresh.LivraisonEntiteRegion;
                    ItemToEdit.LivraisonEntiteCountry = siteRefresh.LivraisonEntiteCountry;
                    ItemToEdit.LivraisonEntiteEmail = siteRefresh.LivraisonEntiteEmail;
                    ItemToEdit.LivraisonEntiteTel = siteRefresh.LivraisonEntiteTel;
                    ItemToEdit.LivraisonEntiteFax = siteRefresh.LivraisonEntiteFax;
                    ItemToEdit.LivraisonEntiteServicePhone1 = siteRefresh.LivraisonEntiteServicePhone1;
                    ItemToEdit.LivraisonEntiteServicePhone2 = siteRefresh.LivraisonEntiteServicePhone2;
                    ItemToEdit.LivraisonEntiteServiceFax = siteRefresh.LivraisonEntiteServiceFax;
                    ItemToEdit.LivraisonEntiteServiceEmail = siteRefresh.LivraisonEntiteServiceEmail;
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
#endif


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

        // Autre version de la génération : hors build, la version construite est Facture_GenerateAsync (FactureEditViewModel.Generation.cs)
#if OTHER_VERSION
        /// <summary>
        /// openEmail takes precedence. When it is set, the PDF comes from the prepared email URL
        /// and the generate call plus openPdf are skipped.
        /// </summary>
        private async Task GenerateInternalAsync(bool openEmail, bool openPdf)
        {
            if (ItemToEdit == null) return;

            IsBusy = true;
            try
            {
                ItemToEdit.Lignes = Lignes.ToList();
                ItemToEdit.TableTva = TableTva.ToList();

                if (openEmail)
                {
                    var result = await _service.Facture_PrepareEmailAsync(ItemToEdit);
                    if (!HandleApiResult(result))
                    {
                        return;
                    }
                    
                    // Le service a déjà préparé l'action email, on l'exécute ici
                    using var emailClient = new OpenApiServiceClient();
                    var emailResult = await emailClient.DownloadFileAndSendEmailAsync(
                        result.Data?.PdfFileUrl ?? "", 
                        result.Data?.Email?.Clone(), 
                        false, 
                        null);

                    // The finally block still resets IsBusy on this early return.
                    return; // Terminer après l'envoi de l'email
                }

                // Logique pour Open PDF ou Generate Only sans Email
                var generateResult = await _service.Facture_GenerateAsync(ItemToEdit);
                if (!HandleApiResult(generateResult)) return;

                // When openPdf is set but no bytes come back, the success message is shown
                // instead.
                if (openPdf && generateResult.Data?.Data != null)
                {
                    _service.OpenByteArrayAsPdf(generateResult.Data.FileName ?? "Facture.pdf", generateResult.Data.Data);
                }
                else if (generateResult.IsSuccess)
                {
                    await UI.ShowMessageBoxAsync("Message_PDFGenere".GetTextLoc("UI.Desktop"), 
                        "Message_PDFGenere".GetTextLoc("UI.Desktop"));
                }
            }
            finally
            {
                IsBusy = false;
            }
#endif
        private bool CanPrepareMail()
        {
            // Mail preparation needs a document number, so an invoice that has not been numbered
            // cannot be mailed.
            return ItemToEdit != null && !string.IsNullOrEmpty(ItemToEdit.NumeroDocument) && CanUserEditFacture;
        }

        #endregion
    }
}
