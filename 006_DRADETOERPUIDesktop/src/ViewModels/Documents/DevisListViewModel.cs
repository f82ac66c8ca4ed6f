/*
 * Backs the quote list screen: it keeps the list filters, builds each quote search request, shows
 * totals for the list and the selection, and runs the commands that act on the selected quotes.
 * Most filter values live in CurrentSettings, so each setter writes there and then asks for a new
 * search, and SearchCoreAsync saves the settings after every search call. InitializeAsync sets
 * paging, loads the sellers and only then runs the first search, so a saved seller selection is
 * already part of that first request. Commands open edit or status windows and search again when a
 * window reports success; Receive also searches again whenever a quote change message arrives.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.Views.Controls;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Tools.Extension;
using Mapster;
using Microsoft.Extensions.DependencyInjection;

using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class DevisListViewModel
        : ERPListViewModelBase<DevisToList, DevisListViewSettings>, IRecipient<EntityChangedMessage<BDevisToEdit>>
    {
        public static readonly string ViewTitle = "Devis";
        public static readonly string ViewSubtitle = "Gestion des devis clients";

        /// <summary>
        /// Gives the current company, client and user (with its permissions) and the billing
        /// defaults that searches, CanExecute checks and new documents depend on.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        public DevisListViewModel(
            Fenvanex.Framework.Net.Core.Logging.IAppLogger logger,
            IDesktopUIService uiService,
            IERPService service,
            ILocalConfigService<DevisListViewSettings> settingsService,
            ERPAccountStore accountStore)
            : base(
                logger,
                uiService,
                settingsService,
                service)
        {
            IsEraseFiltersVisible = true;
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "FileAccountOutline";
            _accountStore = accountStore;

            // Reading AvailableStatuts here builds the status list from the saved settings. The
            // handler reacts to any property change of an item, not only IsSelected, and asks for
            // a new search.
            foreach (var statut in AvailableStatuts)
            {
                statut.PropertyChanged += (_, _) =>
                {
                    TriggerDebouncedSearch();
                };
            }
        }

        /// <summary>
        /// Has no backing field: the value is stored in CurrentSettings so it is saved with the
        /// settings. There is no equality check, so setting the same text again still raises the
        /// change and asks for a search.
        /// </summary>
        public string SearchTerm
        {
            get
            {
                return CurrentSettings.SearchTerm;
            }
            set
            {
                CurrentSettings.SearchTerm = value;

                OnPropertyChanged("SearchTerm");

                TriggerDebouncedSearch();
            }
        }


        /// <summary>
        /// Null until the first read of AvailableStatuts, which builds it once and then returns the
        /// same list.
        /// </summary>
        private List<StatutFilterItem<StatutDevis>> _availableStatuts;

        public List<StatutFilterItem<StatutDevis>> AvailableStatuts
		{
			get
			{
                if (_availableStatuts == null)
                {

                    // Items are added in display order: Brouillon, Envoye, Accepte, Facture,
                    // Termine, Perdu, Annule. For example, a saved tuple (Perdu, true) shows Perdu
                    // as selected even though its default is off.
                    _availableStatuts = new List<StatutFilterItem<StatutDevis>>();

                    // Default selection is Brouillon, Envoye, Accepte, Facture and Termine on, Perdu
                    // and Annule off; a saved tuple for a status overrides its default.
                    var statut_00 = new StatutFilterItem<StatutDevis>(StatutDevis.Brouillon, StatutDevis.Brouillon.StatutDevis_GetLabel())
                    {
                        IsSelected = true
                    };

                    // Only the first saved tuple for a status counts; when no tuple exists,
                    // FirstOrDefault gives null and the default is kept.
                    var settings_statut_00 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Brouillon);
                    if (settings_statut_00 != null) statut_00.IsSelected = settings_statut_00.Item2;

                    _availableStatuts.Add(statut_00);


                    var statut_01 = new StatutFilterItem<StatutDevis>(StatutDevis.Envoye, StatutDevis.Envoye.StatutDevis_GetLabel())
                    {
                        IsSelected = true
                    };
                    
                    var settings_statut_01 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Envoye);
                    if (settings_statut_01 != null) statut_01.IsSelected = settings_statut_01.Item2;

                    _availableStatuts.Add(statut_01);

                    var statut_02 = new StatutFilterItem<StatutDevis>(StatutDevis.Accepte, StatutDevis.Accepte.StatutDevis_GetLabel())
                    {
                        IsSelected = true
                    };

                    var settings_statut_02 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Accepte);
                    if (settings_statut_02 != null) statut_02.IsSelected = settings_statut_02.Item2;

                    _availableStatuts.Add(statut_02);

                    var statut_06 = new StatutFilterItem<StatutDevis>(StatutDevis.Facture, StatutDevis.Facture.StatutDevis_GetLabel())
                    {
                        IsSelected = true
                    };

                    var settings_statut_06 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Facture);
                    if (settings_statut_06 != null) statut_06.IsSelected = settings_statut_06.Item2;

                    _availableStatuts.Add(statut_06);

                    var statut_03 = new StatutFilterItem<StatutDevis>(StatutDevis.Termine, StatutDevis.Termine.StatutDevis_GetLabel())
                    {
                        IsSelected = true
                    };

                    var settings_statut_03 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Termine);
                    if (settings_statut_03 != null) statut_03.IsSelected = settings_statut_03.Item2;

                    _availableStatuts.Add(statut_03);

                    var statut_04 = new StatutFilterItem<StatutDevis>(StatutDevis.Perdu, StatutDevis.Perdu.StatutDevis_GetLabel())
                    {
                        IsSelected = false
                    };

                    var settings_statut_04 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Perdu);
                    if (settings_statut_04 != null) statut_04.IsSelected = settings_statut_04.Item2;

                    _availableStatuts.Add(statut_04);

                    var statut_05 = new StatutFilterItem<StatutDevis>(StatutDevis.Annule, StatutDevis.Annule.StatutDevis_GetLabel())
                    {
                        IsSelected = false
                    };

                    var settings_statut_05 = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Annule);
                    if (settings_statut_05 != null) statut_05.IsSelected = settings_statut_05.Item2;

                    _availableStatuts.Add(statut_05);

                }
                return _availableStatuts;
            }
			// Replaces the saved tuples with the selection state of the supplied items, then
			// raises the change and asks for a search.
			set
			{
				// A new empty list, so tuples for statuses missing from the value are dropped.
				CurrentSettings.AvailableStatuts = [];

				foreach (var statut in value)
				{
					CurrentSettings.AvailableStatuts.Add(new Tuple<StatutDevis, bool>(statut.Value, statut.IsSelected));
				}

				OnPropertyChanged("AvailableStatuts");

				TriggerDebouncedSearch();
			}
		}



		/// <summary>
		/// Lower date bound, kept in the settings and sent as DateFrom by SearchCoreAsync;
		/// EraseFilters resets it to the first day of the current month.
		/// </summary>
		public DateTime? FiltreDateFrom
		{
			get
			{
				return CurrentSettings.FiltreDateFrom;
			}
			set
			{
				CurrentSettings.FiltreDateFrom = value;

				OnPropertyChanged("FiltreDateFrom");

				TriggerDebouncedSearch();
			}
		}


		/// <summary>
		/// Upper date bound, sent as DateTo; EraseFilters sets it to the last day of the month that
		/// starts at FiltreDateFrom.
		/// </summary>
		public DateTime? FiltreDateTo
		{
			get
			{
				return CurrentSettings.FiltreDateTo;
			}
			set
			{
				CurrentSettings.FiltreDateTo = value;

				OnPropertyChanged("FiltreDateTo");

				TriggerDebouncedSearch();
			}
		}


		/// <summary>
		/// Unlike the other filters, the site is held only in this object and is not written to the
		/// settings.
		/// </summary>
		private int? siteId;

		public int? SiteId
		{
			get
			{
				return siteId;
			}
			set
			{
				// SetProperty returns true only when the value actually changes, so setting the
				// same site again does not search; a change searches at once through SearchCommand
				// and not through TriggerDebouncedSearch.
				if (SetProperty(ref siteId, value))
				{
					SearchCommand.Execute(null);
				}
			}
		}


		/// <summary>
		/// Filled by LoadUsersAsync; the ids of the checked entries become SellerUserIds in each
		/// search request.
		/// </summary>
		private ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect;

		public ObservableCollection<ModelBaseToSelect<AppUserToList>> AllUsersToSelect
		{
			get
			{
				return allUsersToSelect;
			}
			set
			{
				SetProperty(ref allUsersToSelect, value);
			}
		}


        /// <summary>
        /// OfType skips nulls and anything that is not a DevisToList. These computed totals do not
        /// notify on their own; OnSelectionChanged and OnSearchCompleted raise their changes.
        /// Example: selected quotes with TotalHT 100 and 250.50 give 350.50.
        /// </summary>
        public decimal SelectionTotalHT
        {
            get
            {
                return SelectedItems.OfType<DevisToList>()
                    .Sum(f => f.TotalHT);
            }
        }

        public decimal SelectionTotalTTC
        {
            get
            {
                return SelectedItems.OfType<DevisToList>()
                    .Sum(f => f.TotalTTC);
            }
        }

        /// <summary>
        /// Covers every item held in CurrentItems, whether selected or not.
        /// </summary>
        public decimal ListTotalHT
        {
            get
            {
                return CurrentItems
                    .Sum(f => f.TotalHT);
            }
        }

        public decimal ListTotalTTC
        {
            get
            {
                return CurrentItems
                    .Sum(f => f.TotalTTC);
            }
        }


        /// <summary>
        /// After the base has handled the results, this raises changes for every derived total and
        /// summary, because bindings to them would not refresh on their own.
        /// </summary>
        protected override void OnSearchCompleted(bool selectionRecovered)
        {
            base.OnSearchCompleted(selectionRecovered);
            OnPropertyChanged(nameof(SelectionTotalHT));
            OnPropertyChanged(nameof(SelectionTotalTTC));
            OnPropertyChanged(nameof(SelectedItemsSummary));
            OnPropertyChanged(nameof(SelectedItemsTotal));
            OnPropertyChanged(nameof(ItemsTotal));
            OnPropertyChanged(nameof(ListTotalHT));
            OnPropertyChanged(nameof(ListTotalTTC));
        }

        /// <summary>
        /// Each assignment goes through a setter that asks for a search, and each status toggle
        /// asks again through its handler. This override leaves SiteId and the seller checks as
        /// they are.
        /// </summary>
        protected override void EraseFilters()
        {
            SearchTerm = string.Empty;
            IsEraseFiltersVisible = true;

            // Example: on 15 March the range becomes 1 March, and 1 April minus one day gives 31
            // March; December reaches 31 December because AddMonths moves into January.
            FiltreDateFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            FiltreDateTo = FiltreDateFrom.Value.AddMonths(1).AddDays(-1);

            foreach (var statut in AvailableStatuts)
            {
                // Selects every status, Perdu and Annule included, which differs from the
                // first-load defaults.
                statut.IsSelected = true;
            }

            base.EraseFilters();
        }


        /// <summary>
        /// Searches again on every quote change message, whatever quote it concerns.
        /// </summary>
        public void Receive(EntityChangedMessage<BDevisToEdit> message)
        {
            SearchCommand.Execute(null);
        }

        /// <summary>
        /// Returns null when nothing is selected. One item shows its own TotalTTC and several show
        /// the sum, in the same format. N2 follows the current culture: under French culture 1500.5
        /// reads "1 500,50".
        /// </summary>
        public string? SelectedItemsTotal
        {
            get
            {
                var count = SelectedItems?.Count ?? 0;
                if (count == 0) return null;
                if (count == 1)
                {
                    return "Montant sélectionné : " + (SelectedItems?.FirstOrDefault()?.TotalTTC.ToString("N2") ?? "0") + " €";
                }
                else
                {
                    var total = SelectedItems?.Sum(o => o.TotalTTC) ?? 0m;
                    return "Montant sélectionné : " + total.ToString("N2") + " €";
                }
            }
        }

        /// <summary>
        /// Same shape as SelectedItemsTotal but over CurrentItems: null for an empty list,
        /// otherwise the TTC total with two decimals.
        /// </summary>
        public string? ItemsTotal
        {
            get
            {
                var count = CurrentItems?.Count ?? 0;
                if (count == 0) return null;
                if (count == 1)
                {
                    return "Montant total : " + (CurrentItems?.FirstOrDefault()?.TotalTTC.ToString("N2") ?? "0") + " €";
                }
                else
                {
                    var total = CurrentItems?.Sum(o => o.TotalTTC) ?? 0m;
                    return "Montant total : " + total.ToString("N2") + " €";
                }
            }
        }

        /// <summary>
        /// Ignores the passed defaults and starts from the saved sort column and direction, so the
        /// sort order is restored between sessions.
        /// </summary>
        protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        /// <summary>
        /// The order matters: the base runs first, paging is set only when a page size was saved,
        /// and users are loaded before the awaited first search so their restored checks are used.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            if (CurrentSettings.PageSize.HasValue)
                InitPaging(CurrentSettings.PageSize.Value);
            await LoadUsersAsync();
            await SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Keeps AllUsersToSelect as an empty collection, not null, until LoadUsersAsync replaces
        /// it, so SearchCoreAsync can filter it safely.
        /// </summary>
        protected override void InitializeDefaultState()
        {
            base.InitializeDefaultState();
            AllUsersToSelect = new ObservableCollection<ModelBaseToSelect<AppUserToList>>();
        }

        /// <summary>
        /// Copies each PageSize change into the settings so the next SaveSettings stores it and
        /// InitializeAsync can restore it.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(PageSize))
            {
                CurrentSettings.PageSize = PageSize;
            }
        }

		/// <summary>
		/// Public way to run the search again, through the same command the filters use.
		/// </summary>
		public void RefreshContent()
		{
			SearchCommand.Execute(null);
		}

		/// <summary>
		/// The base request carries the shared paging and sort data, and this method adds the quote
		/// filters. Company and client come from the account store, not from any filter on this
		/// screen.
		/// </summary>
		protected override async Task<BaseSearchResponse<DevisToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var request = BuildBaseRequest<DevisSearchRequest>();

            request.SearchTerm = SearchTerm;
            request.CompanyId = _accountStore.CurrentCompanyId;
 		request.ClientId = _accountStore.CurrentClientId;
            request.SiteId = SiteId;
            request.DateFrom = FiltreDateFrom;
            request.DateTo = FiltreDateTo;

            // Sends only the checked statuses; when none is checked, an empty list is sent.
            var statuts = AvailableStatuts.Where(o => o.IsSelected).Select(o => o.Value).ToList();
            request.StatutList = statuts;

            // Entries whose ItemToSelect is null are skipped, so the ! is only reached on checked
            // users that exist.
            request.SellerUserIds = [.. AllUsersToSelect
                .Where(o => o.IsSelected && o.ItemToSelect is not null)
                .Select(o => o.ItemToSelect!.Id)];

            // The settings below are written after this call whether or not it succeeded; an
            // exception thrown here skips them.
            ApiResult<DevisSearchResponse> result = await _service.Devis_SearchAsync(request, cancelToken);

            // Stores the status selection again so statuses changed through their items, not
            // through the AvailableStatuts setter, are also saved.
            CurrentSettings.AvailableStatuts = [];

            foreach (var statut in AvailableStatuts)
            {
                CurrentSettings.AvailableStatuts.Add(new Tuple<StatutDevis, bool>(statut.Value, statut.IsSelected));
            }
            // Saves the same id list that was sent, which LoadUsersAsync reads to check users
            // again on the next start.
            CurrentSettings.SelectedUsersIds = request.SellerUserIds;

            SaveSettings();

            OnPropertyChanged(nameof(ListTotalHT));
            OnPropertyChanged(nameof(ListTotalTTC));

            // A failed result gives null to the base, which then has no new data to show.
            if (HandleApiResult(result))
            {
                return result.Data;
            }

            return null;
        }

        /// <summary>
        /// Gets all active users of the current company, technicians or not, in one page by using
        /// int.MaxValue as page size, and sorts them by FullName.
        /// </summary>
        private async Task LoadUsersAsync()
        {
            var resultUserToList = await _service.ErpUsers_Search(new ErpUsersSearchRequest()
            {
                IsActive = true,
                IsTechnicien = null,
                PageSize = int.MaxValue,
                CompanyId = _accountStore.CurrentCompanyId

            }, CancellationToken.None);
            // On failure or a null result, the previous collection is kept unchanged.
            if (resultUserToList is not null && HandleApiResult(resultUserToList))
            {
                var userList = resultUserToList.Data?.Items;
                if (userList is not null)
                {
                    AllUsersToSelect = [];
                    foreach (var user in userList.OrderBy(o => o.FullName))
                    {
                        var addedUser = new ModelBaseToSelect<AppUserToList>(user);
                        // IsSelected is restored before the handler is attached, so restoring
                        // saved seller checks does not start a search for each user.
                        if (CurrentSettings?.SelectedUsersIds?.Any(o => o == addedUser.ItemToSelect!.Id) == true)
                        {
                            addedUser.IsSelected = true;
                        }
                        AllUsersToSelect.Add(addedUser);
                        addedUser.PropertyChanged += AddedUser_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Shared handler for every user entry: any property change asks for a search, so checking
        /// or unchecking a seller filters the list.
        /// </summary>
        private void AddedUser_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            TriggerDebouncedSearch();
        }

        /// <summary>
        /// Commands whose CanExecute reads the selection are re-evaluated here, because
        /// RelayCommand does not watch the selection itself.
        /// </summary>
        public override void OnSelectionChanged()
        {
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
            DuplicateCommand.NotifyCanExecuteChanged();
            FacturerCommand.NotifyCanExecuteChanged();
            SetStatutCommand.NotifyCanExecuteChanged();
            SwitchStatesCommand.NotifyCanExecuteChanged();
            OpenOriginalFileCommand.NotifyCanExecuteChanged();
            PrepareMailCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(SelectionTotalHT));
            OnPropertyChanged(nameof(SelectionTotalTTC));
            OnPropertyChanged(nameof(SelectedItemsSummary));
            OnPropertyChanged(nameof(SelectedItemsTotal));
            OnPropertyChanged(nameof(ListTotalHT));
            OnPropertyChanged(nameof(ListTotalTTC));
        }

        #region Commands



		/// <summary>
		/// Adding needs a service and a current user with Devis_Write.
		/// </summary>
		private bool CanAdd()
		{
			if (_service is not null && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(AccessRights.Devis_Write))
			{
				return true;
			}
			return false;
		}

		[RelayCommand(CanExecute = nameof(CanAdd))]
		private void Add()
		{
			// Prefills a new quote for the current company, site and client. Validity uses the
			// configured default days, or 30: created on 10 May, it becomes 9 June at the same
			// time of day.
			var to = new BDevisToEdit()
			{
				CompanyId = _accountStore.CurrentCompany?.Id,
				SiteId = SiteId,
				ClientId_Contractant = _accountStore.CurrentClientId,
				ClientId_Facture = _accountStore.CurrentClientId,
				DateDevis = DateTime.Now,
				DateValidite = DateTime.Now.AddDays(_accountStore?.FacturationSettings?.DevisValiditeDefautJours ?? 30)
			};
			// ActivatorUtilities resolves the editor's other constructor arguments from the app
			// services and passes the new quote as the extra argument.
			var vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, to);

			// The list is searched again only when the window calls onSuccess.
			UI.OpenWindow<DevisEditView, object?>(vm, onSuccess: () =>
			{
				SearchCommand.Execute(null);
			});
		}





		/// <summary>
		/// Editing needs only a selected item; the permission check is left to the other path.
		/// </summary>
		private bool CanEdit()
		{
			return SelectedItem is not null;
		}

		[RelayCommand(CanExecute = nameof(CanEdit))]

		private async Task Edit()
		{
            if (SelectedItem is not null)
            {
                // Two paths: a quote with FB_ID_F_DEVIS and a status other than Brouillon opens
                // its stored original file in an outside program, and any other quote opens in the
                // editor.
                if (SelectedItem.FB_ID_F_DEVIS.HasValue && SelectedItem.Statut != StatutDevis.Brouillon)
                {
                    ApiResult<BDevisToEdit> result = await _service.Devis_GetForEditAsync(SelectedItem.Id);
                    if (result is not null && result.IsSuccess && result.Data is not null)
                    {
                        var devis = result.Data;
                        var docId = devis.OriginalAppFileId;
                        if (docId is not null)
                        {
                            // Downloads the bytes of the quote's original file; on any failure
                            // along this path nothing is opened and no message is shown.
                            var documentResult = await _service.AppFile_DownloadByIdAsync(docId.Value);
                            if (documentResult.IsSuccess && documentResult.Data is not null)
                            {
                                string? path = null;
                                var tempDir = System.IO.Path.GetTempPath();
                                string? toOpen = null;
                                bool isNotZipFile = false;
                                // First treats the bytes as a zip: they are written under the temp
                                // folder with a "tmp" extension, extracted into a folder named
                                // after that file, and the first extracted file is opened.
                                try
                                {
                                    FileTools.NewFileInDirectory(tempDir, devis.NumeroDevis!, "tmp", out toOpen);
                                    if (!string.IsNullOrEmpty(toOpen))
                                    {
                                        var zipPath = Path.Combine(tempDir, toOpen);
                                        await File.WriteAllBytesAsync(zipPath, documentResult.Data);
                                        var UnzipPath = Path.Combine(Path.GetDirectoryName(zipPath)!, Path.GetFileNameWithoutExtension(zipPath));
                                        ZipTools.ExtractZipFile(zipPath, UnzipPath);
                                        // First throws when the extraction gave no file, which
                                        // also leads to the PDF fallback below.
                                        path = Directory.EnumerateFiles(UnzipPath).First();
                                    }
                                }
                                catch
                                {
                                    isNotZipFile = true;
                                }
                                // Any exception in the zip attempt, such as bytes that are not a
                                // zip, writes the same bytes again as a "pdf" file in the temp
                                // folder.
                                if (isNotZipFile)
                                {
                                    FileTools.NewFileInDirectory(tempDir, devis.NumeroDevis!, "pdf", out toOpen);
                                    if (!string.IsNullOrEmpty(toOpen))
                                    {
                                        await File.WriteAllBytesAsync(Path.Combine(tempDir, toOpen), documentResult.Data);
                                        path = Path.Combine(tempDir, toOpen);
                                    }
                                }
                                // Stays null when no file name could be produced, and then nothing
                                // opens.
                                if (path is not null)
                                {
                                    // UseShellExecute hands the file to the program linked to its
                                    // extension.
                                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The editor gets only the id and company and loads the rest itself; no
                    // onSuccess is passed, so this call does not search again.
                    var to = new BDevisToEdit()
                    {
                        Id = SelectedItem.Id,
                        CompanyId = SelectedItem.CompanyId
                    };
                    var vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, to);

                    UI.OpenWindow<DevisEditView, object?>(vm);
                }
			}
		}


		/// <summary>
		/// Only a Brouillon quote can be deleted, and only by a user with Devis_Write.
		/// </summary>
		private bool CanDelete()
		{
			if (SelectedItem != null && SelectedItem.Statut == StatutDevis.Brouillon && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(AccessRights.Devis_Write))
			{
				return true;
			}
			return false;
		}

		[RelayCommand(CanExecute = nameof(CanDelete))]
		private async Task DeleteSelectionAsync()
		{
			// The selection is captured before the confirmation dialog, so changing the selection
			// while the dialog is open cannot change which quote is deleted.
			var item = SelectedItem;
			if (item is not null)
			{
				if (await UI.ConfirmAsync<ValidationDialogView>("Supprimer le devis '" + item.NumeroDevis + "' ?"))
				{
					var result = await _service.Devis_DeleteAsync(item.Id);
					// A null result counts as failure; on failure the list is left as it was and
					// no message is shown.
					if (result?.IsSuccess ?? false)
					{
						await SearchCommand.ExecuteAsync(null);
					}
				}
			}
		}


        /// <summary>
        /// Shared CanExecute for Duplicate, SetStatut, Facturer and PrepareMail: it needs a
        /// selection and Devis_Write, but any status.
        /// </summary>
        private bool CanExecuteOnSelection()
        {
            if (SelectedItem is not null && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(AccessRights.Devis_Write))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opening the original PDF needs a quote number but no permission.
        /// </summary>
        private bool CanOpenOriginalFile()
        {
            return SelectedItem is not null && !string.IsNullOrEmpty(SelectedItem.NumeroDevis);
        }

        [RelayCommand(CanExecute = nameof(CanOpenOriginalFile))]
        private async Task OpenOriginalFileAsync()
        {
            // Checked again because the selection can change between the CanExecute check and the
            // run.
            if (SelectedItem is null || string.IsNullOrEmpty(SelectedItem.NumeroDevis)) return;

            // IsBusy is cleared in finally so it is reset after errors too.
            IsBusy = true;
            try
            {
                // Looks up the quote's main PDF by id and number; a failed lookup or missing data
                // shows the fallback error below.
                var result = await _service.Devis_GetMainPdfAsync(SelectedItem.Id, SelectedItem.NumeroDevis);
                if (result.IsSuccess && result.Data is not null)
                {
                    var docResult = await _service.DownloadAndOpenFileAsync(result.Data.Id.Value, result.Data.Name ?? string.Empty, result.Data.Extension ?? ".pdf");
                    if (!docResult.IsSuccess)
                    {
                        NotifyError(docResult.ErrorMessage ?? "Impossible d'ouvrir le fichier PDF original.");
                    }
                }
                else
                {
                    NotifyError(result.ErrorMessage ?? "Le fichier PDF original n'a pas été trouvé dans les pièces jointes.");
                }
            }
            catch (Exception ex)
            {
                NotifyError("Erreur lors de l'ouverture du fichier : " + ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }



        /// <summary>
        /// Opens the editor on the existing quote, with SetDuplicateMode called before the window
        /// opens, and searches again on success.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
        private void Duplicate()
        {
            var to = new BDevisToEdit()
            {
                Id = SelectedItem.Id,
                CompanyId = SelectedItem.CompanyId
            };
            var vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, to);
            vm.SetDuplicateMode();
            UI.OpenWindow<DevisEditView, object?>(vm, onSuccess: () =>
            {
                SearchCommand.Execute(null);
            });
        }



        /// <summary>
        /// The target status comes from the command parameter, and the change is stamped with the
        /// current time. On failure nothing is shown and the list is not searched again.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
        private async Task SetStatutAsync(StatutDevis statut)
        {
            var result = await _service.Devis_SetStatutAsync(SelectedItem.Id, statut, DateTime.Now);
            if (result?.IsSuccess ?? false)
            {
                NotifySuccess("Statut mis à jour.");
                await SearchCommand.ExecuteAsync(null);
            }
        }

        /// <summary>
        /// Every selected quote must have left Brouillon: selecting one Envoye and one Brouillon
        /// quote disables the command.
        /// </summary>
        private bool CanSwitchStates()
        {
            if (SelectedItems?.Any() == true && SelectedItems.OfType<DevisToList>().All(o => o.Statut != StatutDevis.Brouillon) && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(AccessRights.Devis_Write))
            {
                return true;
            }
            return false;
        }

        [RelayCommand(CanExecute = nameof(CanSwitchStates))]
        private async Task SwitchStates()
        {
            var selectedItems = SelectedItems?.OfType<DevisToList>();

            if (selectedItems is not null && selectedItems.Any())
            {
                // One status change entry is made per selected quote, in selection order.
                var to = new BDevisChangementsStatutsToEdit()
                {
                    Items = new ObservableCollection<BDevisChangementStatut>(selectedItems.Select(o => new BDevisChangementStatut(o)))
                };

                // Each quote's interventions, so the status change can offer to remove them.
                var interventions = await _service.Devis_GetInterventionsIds(new DevisGetInterventionsIdsRequest { DevisIds = selectedItems.Select(o => o.Id).ToList() }, default);
                // Each item gets the intervention ids whose DevisId matches its own, an empty list
                // when none match; when the call fails, no ids are assigned.
                if (HandleApiResult(interventions))
                {
                    foreach (var item in to.Items)
                        item.InterventionIds = interventions.Data?.Items?.Where(i => i.DevisId == item.Id).Select(i => i.InterventionId).ToList();
                }

                var vm = ActivatorUtilities.CreateInstance<DevisChangeStatutViewModel>(App.CurrentApp.Services, to);

                UI.OpenWindow<DevisChangeStatutView, object?>(vm, onSuccess: () =>
                {
                    SearchCommand.Execute(null);
                });
            }
        }


		[RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
		private async Task Facturer()
		{
            // Builds an invoice from the full quote, with the due date set by the configured
            // default days or 30. Only a null Data is checked, and a failed load opens nothing.
            if (SelectedItem is not null)
            {
                var devisResult = await _service.Devis_GetForEditAsync(SelectedItem.Id);
                if (devisResult is not null && devisResult.Data is not null)
                {
                    var devis = devisResult.Data;
                    var facture = devis.ToFacture(_accountStore?.FacturationSettings?.FactureEcheanceDefautJours ?? 30);
                    var vm = ActivatorUtilities.CreateInstance<FactureEditViewModel>(App.CurrentApp.Services, facture);
                    
                    UI.OpenWindow<FactureEditView, object?>(vm, onSuccess: () =>
                    {
                        SearchCommand.Execute(null);
                    });
                }
            }
		}

        [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
        private async Task PrepareMailAsync()
        {
            // Requires a client and a quote number; a quote without a site searches no site.
            if (SelectedItem is not null && SelectedItem.ClientId.HasValue && !string.IsNullOrWhiteSpace(SelectedItem.NumeroDevis))
            {
                IsBusy = true;
                try
                {
                    // All five requests start before any await and run at the same time; after
                    // WhenAll, reading Result does not block. An exception from any of them leaves
                    // this block, with IsBusy still cleared.
                    var pdfResultTask = _service.Devis_GetMainPdfAsync(SelectedItem.Id, SelectedItem.NumeroDevis);
                    var docTask = _service.Devis_GetForEditAsync(SelectedItem.Id);
                    var siteTask = _service.Sites_SearchByIdsAsync(new SiteSearchByIdRequest { SitesIdsToSearch = SelectedItem.SiteId.HasValue ? [SelectedItem.SiteId.Value] : [] }, CancellationToken.None);
                    var reportParamsTask = _service.CompanyReport_GetForEditAsync(SelectedItem.CompanyId, DocumentType.Devis);
                    var clientToEditTask = _service.Client_GetForEditAsync(SelectedItem.ClientId.Value);

                    await Task.WhenAll(pdfResultTask, docTask, siteTask, reportParamsTask, clientToEditTask);

                    var pdfData = pdfResultTask.Result.Data;
                    var docData = docTask.Result.Data;
                    var siteData = siteTask.Result.Data?.Items?.FirstOrDefault();
                    var reportParams = reportParamsTask.Result.Data;
                    var clientVeToEdit = clientToEditTask.Result.Data;

                    // Only the PDF and the quote are required; report settings, client and site
                    // may be null and are passed on as they are.
                    if (pdfData is not null && docData is not null)
                    {
                        // The subject and body templates hold [NUM_DOC] and [DATE_DOC] tokens and
                        // are passed with the quote number, or "" when it is null, and the quote
                        // date.
                        var (success, errorMessage) = await MailHelper.PrepareAndOpenEmailAsync(
                            _service,
                            pdfData,
                            reportParams,
                            clientVeToEdit,
                            docData.NumeroDevis ?? "",
                            docData.DateDevis,
                            siteData,
                            "Votre devis [NUM_DOC]",
                            "Veuillez trouver ci-joint votre devis du [DATE_DOC].");
                        
                        // The helper's second value is used as the message for both success and
                        // failure.
                        if (success)
                            NotifySuccess(errorMessage);
                        else
                            NotifyError(errorMessage);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion
    }
}
