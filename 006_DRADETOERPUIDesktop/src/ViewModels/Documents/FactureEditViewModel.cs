using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Controls.Providers;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fenvanex.Framework.Net.UI.Core.ViewModels;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
    {
        /// <summary>
        /// The title reads "Avoir" for a credit note and "Facture" otherwise, with the article made
        /// to agree. A saved document shows its number; a new one shows for example "Nouvel avoir".
        /// </summary>
        public override string Title
        {
            get
            {
                var docTypeLabel = ItemToEdit?.DocumentType == DRADETO.ERP.Shared.Enums.DocumentType.Avoir ? "Avoir" : "Facture";
                var prefix = ItemToEdit?.DocumentType == DRADETO.ERP.Shared.Enums.DocumentType.Avoir ? "Nouvel" : "Nouvelle";

                return ItemToEdit?.Id > 0 ? $"{docTypeLabel} : {ItemToEdit?.NumeroDocument}" : $"{prefix} {docTypeLabel.ToLower()}";
            }
        }

        public override string IconKey => "Pencil";

        public override string Subtitle
        {
            get
            {
                return ItemToEdit?.Id > 0
                    ? $"Client : {SelectedClientName} - {ItemToEdit?.Statut?.StatutFacture_GetLabel()}"
                    : "Saisir les informations du document";
            }
        }

        private bool _isDuplicate;
        private bool _isCreditNoteFromInvoice;
        private bool _isInitialized;
        private int? _initialSiteId;
        private int? _initialContractId;
        private DateTime? _lastDateDocument;

        [ObservableProperty]
        private IAsyncSuggestionProvider? customersProvider;

        [ObservableProperty]
        private IAsyncSuggestionProvider? sitesProvider;

        [ObservableProperty]
        private IAsyncSuggestionProvider? articlesProvider;

        [ObservableProperty]
        private string? selectedClientName;

        [ObservableProperty]
        private string? selectedSiteName;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(GenerateOnlyCommand), nameof(GenerateAndEmailCommand), nameof(GenerateAndOpenCommand))]
        private bool isReadOnly;

#pragma warning disable MVVMTK0205

        [ObservableProperty]
        private Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList selectedRib;

#pragma warning restore MVVMTK0205

        /// <summary>
        /// Called when SelectedRib changes.
        /// </summary>
        partial void OnSelectedRibChanged(Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList value)
        {
            // A null RIB clears the bank id, IBAN, BIC and bank name together, so the invoice
            // never keeps bank details from an earlier choice. While loading (LoadRibsAsync), a
            // null (no RIB matches the stored IBAN, or the RIB list is refilled under the combo
            // box) keeps the invoice's stored bank details.
            if (ItemToEdit != null && (value != null || _isInitialized))
            {
                ItemToEdit.RibId = value?.Id;
                ItemToEdit.Iban = value?.IBAN;
                ItemToEdit.Bic = value?.BicSwift;
                ItemToEdit.NomBanque = value?.Banque;
            }
        }

        private bool CanUserEditFacture
        {
            get
            {
                if (_accountStore != null && _accountStore.CurrentUser != null
                    && (_accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Facture_Write)))
                {
                    return true;
                }

                return false;
            }
        }

#pragma warning disable MVVMTK0034

        [ObservableProperty]
        private FilesViewModel factureFilesVM;

#pragma warning restore MVVMTK0034

        public List<Tuple<string, string>> ModesReglement => DRADETO.ERP.Shared.Providers.ModesReglement.Values;

        public void SetDuplicateMode() => _isDuplicate = true;

        /// <summary>
        /// Switching to a credit note changes the document type at once when a document is loaded,
        /// and the title is raised again so the new type shows straight away.
        /// </summary>
        public void SetCreditNoteMode()
        {
            _isCreditNoteFromInvoice = true;
            if (ItemToEdit is not null)
                ItemToEdit.DocumentType = DRADETO.ERP.Shared.Enums.DocumentType.Avoir;
            OnPropertyChanged(nameof(Title));
        }

        public ObservableCollection<Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList> Ribs { get; } = [];

        public List<Tuple<short, string>> StatutsFacture { get; } = DRADETO.ERP.Shared.Enums.StatutFacture_GetAll().Select(x => new Tuple<short, string>((short)x.Item1, x.Item2)).ToList();

        public ObservableCollection<BFactureLigneToEdit> Lignes { get; } = new();

        public ObservableCollection<DRADETO.ERP.Shared.Model.VatToList> AvailableVats { get; } = new();

        public ObservableCollection<BFactureTvaRecapToEdit> TableTva { get; } = new();

#pragma warning disable MVVMTK0034

        [ObservableProperty]
        private decimal? globalAvancementPrct = 100;

#pragma warning restore MVVMTK0034

#pragma warning disable MVVMTK0205
        /// <summary>
        /// Ligne sélectionnée dans la liste des lignes de facture.
        /// </summary>
        [ObservableProperty]
        private BFactureLigneToEdit? selectedLigne;

        /// <summary>
        /// Called when SelectedLigne changes.
        /// </summary>
        partial void OnSelectedLigneChanged(BFactureLigneToEdit? value)
        {
            DeleteLigneCommand.NotifyCanExecuteChanged();
            ToggleSubTotalCommand.NotifyCanExecuteChanged();
            // The level and transform commands, with the visibility properties computed from
            // their Can methods, which are not observable by themselves.
            NotifyHierarchyCommandsState();
            NotifyMoveCommandsState();
        }

        /// <summary>Site sélectionné pour l'autocomplétion des adresses (chantier).</summary>
        [ObservableProperty]
        private DRADETO.ERP.Shared.Model.SiteToList? selectedSiteForAutocomplete;

#pragma warning restore MVVMTK0205

        private bool _isSelectingAdresse;
        private bool _isSelectingSiteAdresse;

        public FactureEditViewModel(
            IAppLogger logger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            FilesViewModel factureFilesViewModel,
            BFactureToEdit instance)
            : base(logger, uiService, service, accountStore, instance)
        {
            // Adding, editing and deleting attachments are all allowed only when the current user
            // has the EditFacture right. This is read once here, when the view model is built.
            factureFilesViewModel.RightsCanAdd = CanUserEditFacture;
            factureFilesViewModel.RightsCanEdit = CanUserEditFacture;
            factureFilesViewModel.RightsCanDelete = CanUserEditFacture;
            FactureFilesVM = factureFilesViewModel;
        }

        protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnItemToEditPropertyChanged(e);

            if (e.PropertyName is nameof(BFactureToEdit.NumeroDocument)
                               or nameof(BFactureToEdit.ClientId)
                               or nameof(BFactureToEdit.Statut))
            {
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));
            }

            if (e.PropertyName == nameof(BFactureToEdit.DocumentType))
            {
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Subtitle));

                // The deposit template is applied only once loading is done and the form is
                // editable, so opening an existing deposit document does not rewrite it. The task
                // is not awaited, so any failure is not seen here.
                if (_isInitialized && ItemToEdit is not null
                                   && ItemToEdit.DocumentType == DRADETO.ERP.Shared.Enums.DocumentType.FactureAcompte
                                   && !IsReadOnly)
                {
                    _ = ApplyAcompteTemplateAsync();
                }
            }

            // When the document date moves, the due date moves by the same number of days so the
            // payment term is kept; for example, a date moved from the 1st to the 11th pushes a
            // due date of the 31st to the 10th of the next month. Only the date part is compared,
            // so a change of time alone does nothing.
            if (e.PropertyName == nameof(BFactureToEdit.DateDocument))
            {
                // Skipped until LoadEntityCoreAsync has finished, so the values set while loading
                // never shift the due date.
                if (_isInitialized && ItemToEdit is not null)
                {
                    var currentDate = ItemToEdit.DateDocument;
                    if (_lastDateDocument.HasValue && currentDate.HasValue)
                    {
                        var diff = currentDate.Value.Date - _lastDateDocument.Value.Date;
                        if (diff != TimeSpan.Zero)
                        {
                            if (ItemToEdit.DateEcheance.HasValue)
                            {
                                ItemToEdit.DateEcheance = ItemToEdit.DateEcheance.Value.Date.Add(diff);
                            }
                            else
                            {
                                // With no due date yet, one is built from the new document date
                                // plus the default term, or 30 days when no billing settings are
                                // loaded.
                                var defaultEcheance = _accountStore?.FacturationSettings?.FactureEcheanceDefautJours ?? 30;
                                ItemToEdit.DateEcheance = currentDate.Value.Date.AddDays(defaultEcheance);
                            }
                        }
                    }
                    else if (!_lastDateDocument.HasValue && currentDate.HasValue)
                    {
                        // First time setup or restoration from null
                        if (!ItemToEdit.DateEcheance.HasValue)
                        {
                            var defaultEcheance = _accountStore?.FacturationSettings?.FactureEcheanceDefautJours ?? 30;
                            ItemToEdit.DateEcheance = currentDate.Value.Date.AddDays(defaultEcheance);
                        }
                    }
                    // The current date is kept as the base for the next change, including when it
                    // is null, so clearing and then setting a date again goes through the branch
                    // above rather than shifting.
                    _lastDateDocument = currentDate;
                }
            }

            if (e.PropertyName == nameof(BFactureToEdit.ClientId))
            {
                UpdateSelectedClientName();
                EditClientCommand.NotifyCanExecuteChanged();
                RefreshClientCommand.NotifyCanExecuteChanged();
            }

            if (e.PropertyName == nameof(BFactureToEdit.SiteId))
            {
                EditSiteCommand.NotifyCanExecuteChanged();
                RefreshSiteCommand.NotifyCanExecuteChanged();
            }

            // The guard flag stops the address lookup from starting again while an address is
            // already being chosen for the client; the lookup itself is not awaited. Skipped
            // until LoadEntityCoreAsync has finished, so loading keeps the stored address.
            if (e.PropertyName == nameof(BFactureToEdit.SelectedClient)
                && _isInitialized
                && !_isSelectingAdresse
                && ItemToEdit is not null)
            {
                _ = SelectedClientChangedAsync(ItemToEdit.SelectedClient);
            }

            // The same guard is used for the site address, through its own flag, so a site change
            // and a client change do not block each other.
            if (e.PropertyName == nameof(BFactureToEdit.SelectedSite)
                && _isInitialized
                && !_isSelectingSiteAdresse
                && ItemToEdit is not null)
            {
                _ = SelectedSiteChangedAsync(ItemToEdit.SelectedSite);
            }

            // The amount already paid takes part in the totals, so they are worked out again as
            // soon as it changes.
            if (e.PropertyName == nameof(BFactureToEdit.MontantDejaPaye))
            {
                RecalculateTotals();
            }
        }

        /// <summary>
        /// When a new document is set, the stored document date is reset so the first date change
        /// is not measured against the previous document.
        /// </summary>
        protected override void OnItemToEditChanged()
        {
            base.OnItemToEditChanged();
            ShowInterventionCommand.NotifyCanExecuteChanged();
            ShowDevisCommand.NotifyCanExecuteChanged();
            UpdateSelectedClientName();
            RecalculateTotals();
            _lastDateDocument = ItemToEdit?.DateDocument;
        }

        /// <summary>
        /// Les fournisseurs d'autocomplétion sont prêts avant le chargement ; le site, le devis et la
        /// date d'ouverture sont retenus après chargement pour détecter ensuite leurs changements.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            InitializeProviders();

            await LoadEntityAsync();

            // A new or undated document gets a due date counted from today with the default term,
            // not from the document date.
            if (ItemToEdit is not null && ItemToEdit.DateEcheance is null)
            {
                var defaultEcheanceDays = _accountStore.FacturationSettings?.FactureEcheanceDefautJours ?? 30;
                ItemToEdit.DateEcheance = System.DateTime.Now.AddDays(defaultEcheanceDays);
            }

            _initialSiteId = ItemToEdit?.SiteId;
            _initialContractId = ItemToEdit?.ContractId;
            _lastDateDocument = ItemToEdit?.DateDocument;
        }

        // Version d'origine d'InitializeAsync (Facture_GetLignesAsync et Dropdown_GetVatDefaultValueAsync absents du service) : hors build, la version construite est ci-dessus (LoadEntityAsync)
#if OTHER_VERSION
        /// <summary>
        /// The default VAT rate comes from the loaded billing settings, and only when those are
        /// missing from the service.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            if (_accountStore.FacturationSettings is not null)
            {
                VatValue = _accountStore.FacturationSettings.DefaultVatValue;
            }
            else
            {
                VatValue = (await _service.Dropdown_GetVatDefaultValueAsync()).CheckResultAndReturn();
            }

            if (!string.IsNullOrWhiteSpace(ItemToEdit?.SiteName))
                SelectedSiteName = ItemToEdit?.SiteName;

            // A new or undated document gets a due date counted from today with the default term,
            // not from the document date.
            if (ItemToEdit is not null && ItemToEdit.DateEcheance is null)
            {
                var defaultEcheanceDays = _accountStore.FacturationSettings?.FactureEcheanceDefautJours ?? 30;
                ItemToEdit.DateEcheance = System.DateTime.Now.AddDays(defaultEcheanceDays);
            }

            // The site and quotation at opening are kept so later code can compare them with the
            // current values.
            _initialSiteId = ItemToEdit?.SiteId;
            _initialContractId = ItemToEdit?.DevisId;
            _lastDateDocument = ItemToEdit?.DateDocument;

            // A document without an Id has no lines to fetch, so lignesData stays null and only
            // the totals are worked out.
            var lignesData = ItemToEdit?.Id is int factureId ? await _service.Facture_GetLignesAsync(factureId) : null;
            if (lignesData != null)
            {
                foreach (var l in lignesData)
                {
                    var newLigne = new BFactureLigneToEdit
                    {
                        FactureId = l.FactureId,
                        Ordre = l.Ordre,
                        Description = l.Description,
                        Quantite = l.Quantite,
                        PrixUnitaireHT = l.PrixUnitaireHT,
                        TauxRemisePrct = l.TauxRemisePrct,
                        DevisLigneId = l.DevisLigneId,
                        ArticleId = l.ArticleId,
                        ArticleRef = l.ArticleRef,
                        TypeLigne = l.TypeLigne,
                        TauxTva = l.TauxTva,
                        CodeTva = l.CodeTva,
                        Sens = l.Sens,
                        AffairesSelection = l.AffairesSelection
                    };
                    // The Id is set through SetId rather than in the initializer, and the selected
                    // and merged flags are set after creating the line.
                    newLigne.SetId(l.Id);
                    newLigne.IsSelected = l.IsSelected;
                    newLigne.IsMerged = l.IsMerged;
                    newLigne.ArticleRef = l.ArticleRef;
                    newLigne.Commentaire = l.Commentaire;

                    // Each loaded line is watched so that editing it can update the totals; the
                    // order is renumbered once all lines are in.
                    newLigne.PropertyChanged += Ligne_PropertyChanged;
                    Lignes.Add(newLigne);
                }
                UpdateLignesOrdre();
                RecalculateTotals();
            }

            RecalculateTotals();
        }
#endif

        private void InitializeProviders()
        {
            // Each lookup returns null without calling the service when a signed-in user lacks the
            // matching read right; with no user signed in, the search still runs.
            CustomersProvider = new AsyncSuggestionProvider(async (text) =>
            {
                if (_accountStore.CurrentUser != null
                && !_accountStore.CurrentUser.HasPermission(AccessRights.Clients_Read))
                    return null;

                var results = await _service.Clients_SearchAsync(new ClientSearchRequest { SearchTerm = text, CompanyId = _accountStore.CurrentCompanyId }, default);
                return results?.Data?.Items;
            });

            SitesProvider = new AsyncSuggestionProvider(async (text) =>
            {
                if (_accountStore.CurrentUser != null
                && !_accountStore.CurrentUser.HasPermission(AccessRights.Sites_Read))
                    return null;

                var results = await _service.Sites_SearchAsync(new SiteSearchRequest { SearchTerm = text, CompanyId = _accountStore.CurrentCompanyId }, default);
                return results?.Data?.Items;
            });

            ArticlesProvider = new AsyncSuggestionProvider(async (text) =>
            {
                if (_accountStore.CurrentUser != null
                  && !_accountStore.CurrentUser.HasPermission(AccessRights.Articles_Read))
                    return null;

                var articles = await _service.Article_SearchAsync(new ArticleSearchRequest { SearchTerm = text ?? string.Empty, CompanyId = _accountStore.CurrentCompanyId });
                return articles?.Data?.Items;
            });
        }

        /// <summary>
        /// _isInitialized stays false while the document (OnLoadAsync) and bank accounts load,
        /// which keeps the date, document type, client and site handlers above from reacting to
        /// loading.
        /// </summary>
        protected override async Task<BFactureToEdit?> LoadEntityCoreAsync()
        {
            _isInitialized = false;
            var data = await OnLoadAsync();
            await LoadRibsAsync();
            _isInitialized = true;

            return data;
        }

        /// <summary>
        /// Builds the company's list of shared attachments. For a document that is already saved,
        /// each one takes the selected and merged flags it had on the document, and an attachment
        /// unknown to the document is left unselected. The document's list is then replaced by this
        /// one.
        /// </summary>
        private async Task LoadGeneralAttachmentsAsync(BFactureToEdit facture)
        {
            if (facture == null)
                return;

            var generalAttachments = new List<FactureAppFileToList>();
            var r = await _service.CompanyAppFile_SearchAsync(new CompanyFileSearchRequest { CompanyId = _accountStore.CurrentCompanyId });
            if (r != null && r.Data != null && r.Data.Items != null)
            {
                foreach (var f in r.Data.Items)
                {
                    generalAttachments.Add(new FactureAppFileToList(f));
                }
            }

            // A new document has no Id, so the flags keep whatever FactureAppFileToList gives
            // them.
            if (facture.Id.HasValue && facture.GeneralAttachments != null)
            {
                foreach (var generalAttachment in generalAttachments)
                {
                    var foundAttachment = facture.GeneralAttachments.FirstOrDefault(o => o.Id == generalAttachment.Id);
                    if (foundAttachment != null)
                    {
                        generalAttachment.IsSelected = foundAttachment.IsSelected;
                        generalAttachment.IsMerged = foundAttachment.IsMerged;
                    }
                    else
                    {
                        generalAttachment.IsSelected = false;
                        generalAttachment.IsMerged = false;
                    }
                }
            }

            facture.GeneralAttachments = generalAttachments;
        }

        /// <summary>
        /// Bank accounts are loaded only when the document has a company. The account whose IBAN
        /// matches the document is chosen; with no IBAN the default account is chosen, and with no
        /// match SelectedRib becomes null.
        /// </summary>
        private async Task LoadRibsAsync()
        {
            if (ItemToEdit != null)
            {
                if (ItemToEdit.CompanyId.HasValue)
                {
                    var ribResult = await _service.Rib_SearchAsync(ItemToEdit.CompanyId.Value);
                    if (this.HandleApiResult(ribResult))
                    {
                        if (ribResult.Data != null && ribResult.Data.Items != null)
                        {
                            // The list is cleared only after a usable result arrives, so a failed
                            // call leaves the accounts already shown.
                            Ribs.Clear();
                            foreach (var rib in ribResult.Data.Items)
                            {
                                Ribs.Add(rib);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(ItemToEdit.Iban))
                    {
                        SelectedRib = Ribs.FirstOrDefault(r => r.IBAN == ItemToEdit.Iban);
                    }
                    else
                    {
                        SelectedRib = Ribs.FirstOrDefault(r => r.IsDefault);
                    }
                }
            }
        }
    }
}
