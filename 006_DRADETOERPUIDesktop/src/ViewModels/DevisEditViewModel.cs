using DRADETO.ERP.UI.Desktop.Extensions;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Controls;
using Fenvanex.Framework.Net.UI.WPF.Controls.Providers;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Data;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
	{
		#region Properties

        [ObservableProperty]
        private IAsyncSuggestionProvider? customersProvider;

        [ObservableProperty]
        private IAsyncSuggestionProvider? sitesProvider;

        [ObservableProperty]
        private IAsyncSuggestionProvider? itemsProvider;

        [ObservableProperty]
        private IAsyncSuggestionProvider? articlesProvider;

        [ObservableProperty]
        private IEnumerable<AppUserToList>? sellers;

        [ObservableProperty]
        private ObservableCollection<AppCompanyRIBToList>? ribs;

        [ObservableProperty]
        private string? selectedClientContractantName;

        [ObservableProperty]
        private string? selectedClientFactureName;

        [ObservableProperty]
        private string? selectedSiteName;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(GenerateOnlyCommand), nameof(GenerateAndEmailCommand), nameof(GenerateAndOpenCommand))]
        private bool isReadOnly = false;

        private bool _isDuplicate = false;

        /// <summary>
        /// Ouverture en consultation : le devis chargé devient un nouveau devis et l'écran est en lecture seule.
        /// </summary>
        public bool IsReadOnlyMode { get; set; }

        [ObservableProperty]
        private BDevisLigneToEdit? selectedLigne;

        // Les boutons de ligne (supprimer, en titre, en ligne) suivent la ligne sélectionnée
        partial void OnSelectedLigneChanged(BDevisLigneToEdit? value) => RefreshCommandsState();


        #endregion
        #region Titre et Sous-titre

        public override string Title => ItemToEdit?.Id > 0
            ? "Devis : " + ItemToEdit.NumeroDevis
            : "Nouveau devis";

        public override string IconKey => "Pencil";

        public override string Subtitle => ItemToEdit?.Id > 0
            ? "Client : " + SelectedClientContractantName + " - " + ItemToEdit.Statut.StatutDevis_GetLabel()
            : "Saisir les informations du nouveau devis";

        #endregion

        // Traitement des fichiers
        [ObservableProperty]
        private FilesViewModel? devisFilesVM;


        #region méthodes utilitaires

        /// <summary>
        /// Must be called before the entity is loaded, since LoadEntityCoreAsync reads and then
        /// clears the flag.
        /// </summary>
        public void SetDuplicateMode()
        {
            _isDuplicate = true;
        }

        private bool CanUserEditDevis
        {
            get
            {
                // Editing requires the ERP_DEVIS_EDIT right. A missing store or user counts as no
                // right.
                return _accountStore?.CurrentUser?.HasPermission(AccessRights.Devis_Write) == true;
            }
        }


        #endregion

        #region Constructeur

        public DevisEditViewModel(IAppLogger appLogger
                                 , IDesktopUIService uiService
                                 , IERPService service
                                 , ERPAccountStore accountStore
                                 , FilesViewModel devisFilesViewModel
                                 , BDevisToEdit? instance)
                                : base(appLogger, uiService, service, accountStore, instance)
        {

            // Gestion des droits
            devisFilesViewModel.RightsCanAdd = CanUserEditDevis;
            devisFilesViewModel.RightsCanEdit = CanUserEditDevis;
            devisFilesViewModel.RightsCanDelete = CanUserEditDevis;
            DevisFilesVM = devisFilesViewModel;
        }

        #endregion

        #region Override stricts

        protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnItemToEditPropertyChanged(e);

            // Title and Subtitle are computed properties, so the view is only told they changed
            // when one of the fields they read changes.
            if (e.PropertyName is nameof(BDevisToEdit.NumeroDevis)
                               or nameof(BDevisToEdit.ClientId_Contractant)
                               or nameof(BDevisToEdit.Statut))
            {
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
            }

            // The displayed client name follows the contracting client id, not the selected client
            // object.
            if (e.PropertyName == nameof(BDevisToEdit.ClientId_Contractant))
            {
                UpdateSelectedClientName();
            }

            // _isSelectingAdresse stops re-entry. Choosing an address can set the selected client
            // or site again, which would raise this event once more and call the selection a
            // second time.
            if (e.PropertyName == nameof(BDevisToEdit.SelectedClient_Contractant) && !_isSelectingAdresse)
            {
                if (ItemToEdit != null)
                {
                    // The call is not awaited, so the property-change handler returns before the
                    // address lookup has finished.
                    SelectAdresseForClientAsync(BDevisToEdit.ClientInfoType.Contractant, ItemToEdit.SelectedClient_Contractant);
                }
            }

            // Sync du client facture : TextBox → Adresses
            if (e.PropertyName == nameof(BDevisToEdit.SelectedClient_Facture) && !_isSelectingAdresse)
            {
                if (ItemToEdit != null)
                {
                    SelectAdresseForClientAsync(BDevisToEdit.ClientInfoType.Facture, ItemToEdit.SelectedClient_Facture);
                }
            }

            // Sync du site : TextBox → Adresses
            if (e.PropertyName == nameof(BDevisToEdit.SelectedSite) && !_isSelectingAdresse)
            {
                if (ItemToEdit != null)
                {
                    SelectAdresseForSiteAsync(ItemToEdit.SelectedSite);
                }
            }
        }

        protected override void OnItemToEditChanged()
        {
            base.OnItemToEditChanged();
            UpdateSelectedClientName();
            RecalculateTotals();
        }

        protected override async Task InitializeAsync()
        {
            // Sellers, the quote and its RIBs are loaded one after the other, before the
            // suggestion providers exist, so typing cannot trigger a suggestion search during
            // this step. RIBs come after the quote, whose company and RIB they read.
            await LoadSellersAsync();
            await LoadEntityAsync();
            await LoadRibsAsync();
            InitializeProviders();
        }

        private async Task LoadSellersAsync()
        {
            var searchRequest = new ErpUsersSearchRequest
            {
                IsActive = true,
                IsTechnicien = null,
                PageSize = int.MaxValue, // Charger tous les résultats
                CompanyId = _accountStore.CurrentCompanyId
            };
            var response = await _service.ErpUsers_Search(searchRequest, CancellationToken.None);
            if (response.IsSuccess && response.Data != null)
            {
                Sellers = response.Data.Items;
            }
        }

        private async Task LoadRibsAsync()
        {
            // RIBs belong to the quote's company, or to the current company when the quote has
            // none. With neither, no RIB list is loaded.
            var companyId = ItemToEdit?.CompanyId ?? _accountStore.CurrentCompanyId;
            if (!companyId.HasValue)
                return;

            var result = await _service.Rib_SearchAsync(companyId.Value);
            if (result != null && HandleApiResult(result) && result.Data?.Items != null)
            {
                Ribs = new ObservableCollection<AppCompanyRIBToList>(result.Data.Items);

                // Priorité à la sélection déjà présente dans l'entité éditée
                if (ItemToEdit != null && ItemToEdit.RibId == null)
                {
                    var defaultRib = result.Data.Items.FirstOrDefault(r => r.IsDefault);
                    if (defaultRib != null)
                    {
                        ItemToEdit.RibId = defaultRib.Id;
                    }
                }
            }
        }

        private void InitializeProviders()
        {
            // Each suggestion search is limited to the current company and to 30 results.
            CustomersProvider = new AsyncSuggestionProvider(async search =>
                (await _service.Clients_SearchAsync(new ClientSearchRequest { SearchTerm = search, PageSize = 30, CompanyId = _accountStore.CurrentCompanyId }, default))?.Data?.Items);

            SitesProvider = new AsyncSuggestionProvider(async search =>
                (await _service.Sites_SearchAsync(new SiteSearchRequest { SearchTerm = search, PageSize = 30, CompanyId = _accountStore.CurrentCompanyId }, default))?.Data?.Items);

            // ArticlesProvider runs exactly the same search as ItemsProvider. Each one is bound
            // separately.
            ItemsProvider = new AsyncSuggestionProvider(async search =>
                (await _service.Article_SearchAsync(new ArticleSearchRequest { SearchTerm = search, PageSize = 30, CompanyId = _accountStore.CurrentCompanyId }))?.Data?.Items);
            ArticlesProvider = ItemsProvider;
        }

        protected override async Task<BDevisToEdit?> LoadEntityCoreAsync()
        {
            // VAT rates are reloaded on every call, so the list is cleared first to avoid
            // duplicates; a failed search leaves it empty.
            AvailableVats.Clear();
            var vats = await _service.Vat_SearchAsync(new VatSearchRequest { CompanyId = _accountStore.CurrentCompanyId });
            foreach (var vat in vats?.Data?.Items ?? [])
                AvailableVats.Add(vat);

            // Without an id, the quote given by the caller is a new one.
            if (ItemToEdit?.Id is not int devisId)
                return await PrepareNewDevisAsync(ItemToEdit!);
            var result = await _service.Devis_GetForEditAsync(devisId);
            if (result != null && HandleApiResult(result))
            {
                if (result.Data != null)
                {
                    // Line amounts are recomputed before any duplication reset, so a copy keeps
                    // the source's computed amounts.
                    result.Data.RefreshCalculs();

                    // The duplicate flag is consumed on the first load, so a later reload of the
                    // same view model opens the quote as itself, not as a copy.
                    if (_isDuplicate)
                    {
                        result.Data.SetAsDuplicata();
                        result.Data.DateValidite = DateTime.Today.AddDays(_accountStore.FacturationSettings?.DevisValiditeDefautJours ?? 30);
                        _isDuplicate = false; // Reset after use
                    }
                    else if (IsReadOnlyMode)
                    {
                        // In read-only mode the loaded quote is turned into a new entity through
                        // SetAsNew, so any later save creates a record instead of overwriting this
                        // one.
                        result.Data.SetAsNew();
                    }

                    // Only drafts are editable, and only with the right, so a copy, reset to draft
                    // above, opens editable if the user has the right; a consultation stays
                    // read-only.
                    IsReadOnly = IsReadOnlyMode || result.Data.Statut != StatutDevis.Brouillon || !CanUserEditDevis;

                    // Charger les listes liées
                    await LoadSelectedClientAsync(result.Data);
                    await LoadGeneralAttachmentsAsync(result.Data);
                    // The lines are in Lignes before the article attachments are searched from
                    // them.
                    RefreshSubLists(result.Data);
                    await LoadArticleAttachmentsAsync(result.Data);

                    // For a copy this Id is null, so the file list starts unlinked until the quote
                    // is saved.
                    DevisFilesVM.FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Devis;
                    DevisFilesVM.FileLinkId = result.Data.Id;

                    return result.Data;
                }
            }

            return null;
        }

        /// <summary>
        /// New quote: the site and clients the caller gave are set with their addresses as if
        /// chosen, then the validity date and seller get defaults where empty.
        /// </summary>
        private async Task<BDevisToEdit> PrepareNewDevisAsync(BDevisToEdit devis)
        {
            if (devis.SiteId is int siteId)
            {
                // A site search that fails or finds nothing leaves the address unset.
                var sites = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest { SitesIdsToSearch = [siteId] }, default);
                if (HandleApiResult(sites) && sites.Data?.Items?.FirstOrDefault() is SiteToList site)
                    await SelectAdresseForSiteAsync(site);
            }

            var ids = new[] { devis.ClientId_Contractant, devis.ClientId_Facture }.OfType<int>().Distinct().ToList();
            if (ids.Count > 0)
            {
                var clients = await _service.Clients_SearchByIdsAsync(new ClientSearchByIdRequest { ClientsIdsToSearch = ids }, default);
                if (clients?.IsSuccess == true)
                {
                    if (clients.Data?.Items?.FirstOrDefault(o => o.Id == devis.ClientId_Contractant) is ClientToList contractant)
                        await SelectAdresseForClientAsync(BDevisToEdit.ClientInfoType.Contractant, contractant);
                    if (clients.Data?.Items?.FirstOrDefault(o => o.Id == devis.ClientId_Facture) is ClientToList facture)
                        await SelectAdresseForClientAsync(BDevisToEdit.ClientInfoType.Facture, facture);
                }
            }

            devis.DateValidite ??= DateTime.Today.AddDays(_accountStore.FacturationSettings?.DevisValiditeDefautJours ?? 30);
            devis.SellerUserId ??= _accountStore.CurrentUser?.Id;

            RefreshSubLists(devis);
            await LoadGeneralAttachmentsAsync(devis);
            await LoadArticleAttachmentsAsync(devis);

            // Opens site selection when a client is known but no site is; the call is not
            // awaited, so loading ends meanwhile.
            if (devis.ClientId_Contractant is not null && devis.SiteId is null)
                _ = SelectSiteCommand.ExecuteAsync(null);

            return devis;
        }

        private async Task LoadSelectedClientAsync(BDevisToEdit data)
        {
            // Les deux clients sont cherchés en une fois ; sans client facturé, c'est le contractant.
            var ids = new[] { data.ClientId_Contractant, data.ClientId_Facture }.OfType<int>().Distinct().ToList();
            if (ids.Count > 0)
            {
                var clients = await _service.Clients_SearchAsync(new ClientSearchRequest
                {
                    PageSize = int.MaxValue,
                    CompanyId = data.CompanyId ?? _accountStore.CurrentCompanyId,
                    ClientIdsToSearch = ids
                }, default);
                if (HandleApiResult(clients))
                {
                    data.SelectedClient_Contractant = clients.Data?.Items?.FirstOrDefault(o => o.Id == data.ClientId_Contractant);
                    data.SelectedClient_Facture = data.ClientId_Facture.HasValue
                        ? clients.Data?.Items?.FirstOrDefault(o => o.Id == data.ClientId_Facture)
                        : data.SelectedClient_Contractant;
                }
            }

            if (data.SiteId is int siteId)
            {
                var sites = await _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest { SitesIdsToSearch = [siteId] }, default);
                if (HandleApiResult(sites))
                    data.SelectedSite = sites.Data?.Items?.FirstOrDefault();
            }
        }

        // Version d'origine de LoadSelectedClientAsync (Client_GetByIdAsync et Site_GetByIdAsync absents du service) : hors build, la version construite est ci-dessus
#if OTHER_VERSION
        private async Task LoadSelectedClientAsync(BDevisToEdit data)
        {
            // Charger le client contractant
            if (data.ClientId_Contractant.HasValue)
            {
                var contractantResult = await _service.Client_GetByIdAsync(data.ClientId_Contractant.Value);
                if (contractantResult != null && HandleApiResult(contractantResult) && contractantResult.Data != null)
                {
                    data.SelectedClient_Contractant = contractantResult.Data;
                    data.SetClientContractant(contractantResult.Data);
                }
            }

            // Charger le client facture
            if (data.ClientId_Facture.HasValue)
            {
                // Même client que contractant → pas de re-appel API
                if (data.ClientId_Facture == data.ClientId_Contractant && data.SelectedClient_Contractant != null)
                {
                    data.SelectedClient_Facture = data.SelectedClient_Contractant;
                    data.SetClientFacture(data.SelectedClient_Contractant);
                }
                else
                {
                    var factureResult = await _service.Client_GetByIdAsync(data.ClientId_Facture.Value);
                    if (factureResult != null && HandleApiResult(factureResult) && factureResult.Data != null)
                    {
                        data.SelectedClient_Facture = factureResult.Data;
                        data.SetClientFacture(factureResult.Data);
                    }
                }
            }
            else
            {
                // Fallback : client facture = client contractant
                data.SelectedClient_Facture = data.SelectedClient_Contractant;
                data.SetClientFacture(data.SelectedClient_Contractant);
            }


            // The site is always requested, with no HasValue check, unlike the client ids above.
            var siteResult = await _service.Site_GetByIdAsync(data.SiteId);
            if (siteResult != null && HandleApiResult(siteResult) && siteResult.Data != null)
            {
                data.SelectedSite = siteResult.Data;
                data.ReloadSite(siteResult.Data);
            }
        }
#endif

        private async Task LoadGeneralAttachmentsAsync(BDevisToEdit devis)
        {
            if (devis != null)
            {
                var generalAttachments = new List<DevisAppFileToList>();

                var apiResponse = await _service.CompanyAppFile_SearchAsync(
                    new CompanyFileSearchRequest() { CompanyId = _accountStore.CurrentCompanyId });
                if (apiResponse != null && apiResponse.Data != null && apiResponse.Data.Items != null)
                {
                    foreach (var dto in apiResponse.Data.Items)
                    {
                        generalAttachments.Add(new DevisAppFileToList(dto));
                    }
                }

                // Si devis existant, restaurer en isSelected et IsMerged les fichiers déjà présents sur le devis enregistré
                if (devis.Id.HasValue && devis.GeneralAttachments != null)
                {
                    foreach (var generalAttachment in generalAttachments)
                    {
                        var selected = devis.GeneralAttachments.FirstOrDefault(o => o.Id == generalAttachment.Id);
                        if (selected != null)
                        {
                            generalAttachment.IsSelected = selected.IsSelected;
                            generalAttachment.IsMerged = selected.IsMerged;
                        }
                        else
                        {
                            generalAttachment.IsSelected = false;
                            generalAttachment.IsMerged = false;
                        }
                    }
                }

                // The stored list is replaced entirely, so only files returned by the company
                // search stay attached.
                devis.GeneralAttachments = generalAttachments;
            }
        }

        [RelayCommand]
        private async Task LoadArticleAttachmentsAsync(BDevisToEdit? devis)
        {
            if (devis != null)
            {
                var articleAttachments = new List<DevisAppFileToList>();

                // Ids are made distinct so an article used on several lines is requested only
                // once. If no line has an article, no request is made and the attachment list ends
                // up empty.
                List<int>? articleIds = this.Lignes?.Where((o) => o.ArticleId.HasValue).Select((o) => o.ArticleId!.Value).Distinct().ToList();
                if (articleIds != null && articleIds.Any())
                {
                    var apiResponse = await _service.ArticlesAppFile_SearchAsync(
                        new ArticlesFileSearchRequest() { ArticlesIds = articleIds });
                    if (apiResponse != null && apiResponse.Data != null && apiResponse.Data.Items != null)
                    {
                        foreach (var dto in apiResponse.Data.Items)
                        {
                            articleAttachments.Add(new DevisAppFileToList(dto));
                        }
                    }
                }

                // Si devis existant, restaurer en isSelected et IsMerged les fichiers déjà présents sur le devis enregistré
                if (devis.Id.HasValue && devis.ArticleAttachments != null)
                {
                    foreach (var articleAttachment in articleAttachments)
                    {
                        var selected = devis.ArticleAttachments.FirstOrDefault(o => o.Id == articleAttachment.Id);
                        if (selected != null)
                        {
                            articleAttachment.IsSelected = selected.IsSelected;
                            articleAttachment.IsMerged = selected.IsMerged;
                        }
                        else
                        {
                            articleAttachment.IsSelected = false;
                            articleAttachment.IsMerged = false;
                        }
                    }
                }

                devis.ArticleAttachments = articleAttachments;
            }
        }

        private void RefreshSubLists(BDevisToEdit devis)
        {
            // Lignes
            Lignes.CollectionChanged -= OnLignesCollectionChanged;
            Lignes.Clear();
            // Each line is watched so that edits recalculate totals. The collection handler is
            // detached while the lines are filled and attached once after, so this fill raises
            // no collection events and a reload does not hook it twice.
            foreach (var ligne in devis.Lignes)
            {
                Lignes.Add(ligne);
                ligne.PropertyChanged += OnLignePropertyChanged;
            }
            Lignes.CollectionChanged += OnLignesCollectionChanged;

            RecalculateTotals();
        }

        #endregion

        #region Lignes devis

        #region Properties

        /// <summary>
        /// Collection des lignes pour le DataGrid (miroir de ItemToEdit.Lignes)
        /// </summary>
        public ObservableCollection<BDevisLigneToEdit> Lignes { get; } = [];

        /// <summary>
        /// Tableau récapitulatif TVA pour le DataGrid
        /// </summary>
        public ObservableCollection<BDevisTvaRecapToEdit> TableTva { get; } = [];

        /// <summary>
        /// Liste des TVA disponibles pour la combobox de chaque ligne
        /// </summary>
        public ObservableCollection<VatToList> AvailableVats { get; } = [];

        /// <summary>
        /// Liste des codes de statut pour la combobox d'entête
        /// </summary>
        public List<Tuple<short, string>> StatutsDevis { get; } = StatutDevis_GetAll().Select(t => new Tuple<short, string>((short)t.Item1, t.Item2)).ToList();

        /// <summary>
        /// Liste des modes de règlement pour la combobox
        /// </summary>
        public List<Tuple<int, string>> ModesReglement { get; } =
            PaymentMethod_GetAll()
            .Select(t => new Tuple<int, string>((int)t.Item1, t.Item2))
            .ToList();

        #endregion

        private bool _isSelectingAdresse = false; // guard anti-boucle

        /// <summary>
        /// Réordonne tous les indices (1..N)
        /// </summary>
        private void ReorderIndex()
        {
            // Line indices are 1-based and contiguous. For example, after removing the second of
            // three lines, the remaining two become 1 and 2.
            for (int i = 0; i < Lignes.Count; i++)
                Lignes[i].LineIndex = i + 1;
        }

        #endregion
    }
}
