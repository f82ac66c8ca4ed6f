/*
 * A WPF list view model that searches quote lines and their linked stock movements. The filters
 * are a search term, quote statuses, movement statuses and a date range, and they live in
 * CurrentSettings so they persist between sessions. Filter setters and checkbox toggles call
 * TriggerDebouncedSearch. SearchCoreAsync then builds a request from the filters and the current
 * company and client, calls the service, and saves the filter state. Selecting rows that have no
 * movement line enables Add, which drafts an exit stock movement and opens it in an edit window.
 * Closing that window broadcasts an EntityChangedMessage, and receiving that message makes this
 * list search again.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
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
using CommunityToolkit.Mvvm.Messaging;
using Mapster;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class DevisCommandsViewModel : ERPListViewModelBase<DevisCommandToList, DevisCommandsViewSettings>, IRecipient<EntityChangedMessage<BStockMovementToEdit>>
    {
        public static readonly string ViewTitle = "Besoins";
        public static readonly string ViewSubtitle = "Gestion des commandes liées aux devis";

        private readonly ERPAccountStore _accountStore;

        /// <summary>
        /// Reads and writes CurrentSettings directly so the term is persisted; every assignment,
        /// such as each keystroke, schedules a debounced search rather than an immediate one.
        /// </summary>
        public string SearchTerm
        {
            get => CurrentSettings.SearchTerm;
            set
            {
                CurrentSettings.SearchTerm = value;
                OnPropertyChanged(nameof(SearchTerm));
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Built once on first read and then cached, so the same item instances are reused by the
        /// constructor's event handlers, the filters and the request.
        /// </summary>
        private List<StatutFilterItem<StatutDevis>>? _availableStatuts;
        public List<StatutFilterItem<StatutDevis>> AvailableStatuts
        {
            get
            {
                if (_availableStatuts == null)
                {
                    // Hard-coded defaults, which the saved selections just below override.
                    _availableStatuts =
                    [
                        new StatutFilterItem<StatutDevis>(StatutDevis.Brouillon, StatutDevis.Brouillon.StatutDevis_GetLabel()) { IsSelected = true },
                        new StatutFilterItem<StatutDevis>(StatutDevis.Envoye, StatutDevis.Envoye.StatutDevis_GetLabel()) { IsSelected = true },
                        new StatutFilterItem<StatutDevis>(StatutDevis.Accepte, StatutDevis.Accepte.StatutDevis_GetLabel()) { IsSelected = true },
                        new StatutFilterItem<StatutDevis>(StatutDevis.Perdu, StatutDevis.Perdu.StatutDevis_GetLabel()) { IsSelected = false },
                        new StatutFilterItem<StatutDevis>(StatutDevis.Annule, StatutDevis.Annule.StatutDevis_GetLabel()) { IsSelected = false }
                    ];

                    // A saved pair for a status wins; without one the default applies. With an
                    // empty saved list, for example, Brouillon, Envoye and Accepte end up selected
                    // and Perdu and Annule do not.
                    _availableStatuts[0].IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Brouillon)?.Item2 ?? true;
                    _availableStatuts[1].IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Envoye)?.Item2 ?? true;
                    _availableStatuts[2].IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Accepte)?.Item2 ?? true;
                    _availableStatuts[3].IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Perdu)?.Item2 ?? false;
                    _availableStatuts[4].IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutDevis.Annule)?.Item2 ?? false;
                }
                return _availableStatuts;
            }
            set
            {
                // Replaces the saved pairs with one (status, selected) pair per given item, then
                // schedules a search.
                CurrentSettings.AvailableStatuts = [];
                foreach (StatutFilterItem<StatutDevis> s in value)
                {
                    CurrentSettings.AvailableStatuts.Add(new Tuple<StatutDevis, bool>(s.Value, s.IsSelected));
                }
                OnPropertyChanged(nameof(AvailableStatuts));
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Same pattern as the quote statuses, but the item values are nullable: a null value
        /// labelled "Sans" stands for lines that have no stock movement.
        /// </summary>
        private List<StatutFilterNullableItem<StockMovementStatus>>? _availableStatutsMovement;
        public List<StatutFilterNullableItem<StockMovementStatus>> AvailableStatutsMovement
        {
            get
            {
                if (_availableStatutsMovement == null)
                {
                    _availableStatutsMovement =
                    [
                        new StatutFilterNullableItem<StockMovementStatus>(null, "Sans") { IsSelected = true },
                        new StatutFilterNullableItem<StockMovementStatus>(StockMovementStatus.Awaited, StockMovementStatus.Awaited.StockMovementStatus_GetLabel()) { IsSelected = true },
                        new StatutFilterNullableItem<StockMovementStatus>(StockMovementStatus.PartiallyReceived, StockMovementStatus.PartiallyReceived.StockMovementStatus_GetLabel()) { IsSelected = true },
                        new StatutFilterNullableItem<StockMovementStatus>(StockMovementStatus.Validated, StockMovementStatus.Validated.StockMovementStatus_GetLabel()) { IsSelected = true },
                        new StatutFilterNullableItem<StockMovementStatus>(StockMovementStatus.Cancelled, StockMovementStatus.Cancelled.StockMovementStatus_GetLabel()) { IsSelected = true }
                    ];

                    // Matches the saved pair whose status has no value, which is the "Sans" entry;
                    // every movement status defaults to selected.
                    _availableStatutsMovement[0].IsSelected = CurrentSettings.AvailableStatutsMovement.FirstOrDefault(o => !o.Item1.HasValue)?.Item2 ?? true;
                    _availableStatutsMovement[1].IsSelected = CurrentSettings.AvailableStatutsMovement.FirstOrDefault(o => o.Item1 == StockMovementStatus.Awaited)?.Item2 ?? true;
                    _availableStatutsMovement[2].IsSelected = CurrentSettings.AvailableStatutsMovement.FirstOrDefault(o => o.Item1 == StockMovementStatus.PartiallyReceived)?.Item2 ?? true;
                    _availableStatutsMovement[3].IsSelected = CurrentSettings.AvailableStatutsMovement.FirstOrDefault(o => o.Item1 == StockMovementStatus.Validated)?.Item2 ?? true;
                    _availableStatutsMovement[4].IsSelected = CurrentSettings.AvailableStatutsMovement.FirstOrDefault(o => o.Item1 == StockMovementStatus.Cancelled)?.Item2 ?? true;
                }
                return _availableStatutsMovement;
            }
            set
            {
                CurrentSettings.AvailableStatutsMovement = [];
                foreach (StatutFilterNullableItem<StockMovementStatus> s in value)
                {
                    CurrentSettings.AvailableStatutsMovement.Add(new Tuple<StockMovementStatus?, bool>(s.Value, s.IsSelected));
                }
                OnPropertyChanged(nameof(AvailableStatutsMovement));
                TriggerDebouncedSearch();
            }
        }

        [ObservableProperty]
        private int? siteId;

        /// <summary>
        /// Runs the search command straight away instead of going through the debounce used by the
        /// other filters.
        /// </summary>
        partial void OnSiteIdChanged(int? value)
        {
            SearchCommand.Execute(null);
        }

        public DateTime? FiltreDateFrom
        {
            get => (DateTime?)CurrentSettings.FiltreDateFrom;
            set
            {
                CurrentSettings.FiltreDateFrom = value;
                OnPropertyChanged(nameof(FiltreDateFrom));
                TriggerDebouncedSearch();
            }
        }

        public DateTime? FiltreDateTo
        {
            get => (DateTime?)CurrentSettings.FiltreDateTo;
            set
            {
                CurrentSettings.FiltreDateTo = value;
                OnPropertyChanged(nameof(FiltreDateTo));
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Resets the range to the current calendar month. On 15 March the start is 1 March, which
        /// plus one month is 1 April, minus one day gives 31 March. Unlike the initial defaults,
        /// every status is then selected, including Perdu and Annule. Each setter and toggle here
        /// schedules a debounced search.
        /// </summary>
        protected override void EraseFilters()
        {
            SearchTerm = string.Empty;
            FiltreDateFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            FiltreDateTo = FiltreDateFrom.Value.AddMonths(1).AddDays(-1);

            foreach (StatutFilterItem<StatutDevis> s in AvailableStatuts)
            {
                s.IsSelected = true;
            }

            foreach (StatutFilterNullableItem<StockMovementStatus> s in AvailableStatutsMovement)
            {
                s.IsSelected = true;
            }

            base.EraseFilters();
        }

        /// <summary>
        /// Reading AvailableStatuts and AvailableStatutsMovement here builds both caches from the
        /// saved settings, so CurrentSettings must already be loaded by the base constructor.
        /// Handlers attached to each item make a checkbox toggle schedule a search.
        /// </summary>
        public DevisCommandsViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service, ILocalConfigService<DevisCommandsViewSettings> settingsService, ERPAccountStore accountStore) : base(logger, uiService, settingsService, service)
        {
            IsEraseFiltersVisible = true;
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "FileAccountOutline";

            _accountStore = accountStore;

            foreach (StatutFilterItem<StatutDevis> s in AvailableStatuts)
            {
                s.PropertyChanged += (_, _) => TriggerDebouncedSearch();
            }

            foreach (StatutFilterNullableItem<StockMovementStatus> s in AvailableStatutsMovement)
            {
                s.PropertyChanged += (_, _) => TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Ignores the caller's defaults and restores the sort column and direction saved in the
        /// settings.
        /// </summary>
        protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        /// <summary>
        /// The base initialisation runs first, then any saved page size is reapplied before the
        /// first search so that the search uses it.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            if (CurrentSettings.PageSize.HasValue == true)
            {
                InitPaging(CurrentSettings.PageSize.Value);
            }

            await SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Copies every PageSize change into the settings so the next session restores it.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(PageSize))
            {
                CurrentSettings.PageSize = PageSize;
            }
        }

        public void RefreshContent()
        {
            SearchCommand.Execute(null);
        }

        /// <summary>
        /// Only selected values are sent. The movement list contains null when "Sans" is selected,
        /// which asks for lines without a movement.
        /// </summary>
        protected override async Task<BaseSearchResponse<DevisCommandToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            DevisCommandsSearchRequest request = BuildBaseRequest<DevisCommandsSearchRequest>();
            request.SearchTerm = SearchTerm;
            request.CompanyId = _accountStore.CurrentCompanyId;
            request.ClientId = _accountStore.CurrentClientId;
            request.DateFrom = FiltreDateFrom;
            request.DateTo = FiltreDateTo;

            List<StatutDevis> statutsToSend = AvailableStatuts.Where(o => o.IsSelected).Select(o => o.Value).ToList();
            request.StatutList = statutsToSend;

            List<StockMovementStatus?> statutsMovementToSend = AvailableStatutsMovement.Where(o => o.IsSelected).Select(o => o.Value).ToList();
            request.StatutMovementList = statutsMovementToSend;

            // The filter selections below are saved once this call returns, whether the result is
            // a success or a failure; if the call throws, they are not saved.
            var apiResult = await _service.DevisCommands_SearchAsync(request, cancelToken);

            CurrentSettings.AvailableStatuts = [];
            foreach (StatutFilterItem<StatutDevis> s in AvailableStatuts)
            {
                CurrentSettings.AvailableStatuts.Add(new Tuple<StatutDevis, bool>(s.Value, s.IsSelected));
            }
            CurrentSettings.AvailableStatutsMovement = [];
            foreach (StatutFilterNullableItem<StockMovementStatus> s in AvailableStatutsMovement)
            {
                CurrentSettings.AvailableStatutsMovement.Add(new Tuple<StockMovementStatus?, bool>(s.Value, s.IsSelected));
            }
            SaveSettings();

            // HandleApiResult decides whether the result counts as a success; otherwise null is
            // returned in place of data.
            if (HandleApiResult(apiResult))
            {
                return apiResult.Data;
            }

            return null;
        }

        /// <summary>
        /// Selection changes alter whether Add can run and what the summary shows, so both are
        /// refreshed.
        /// </summary>
        public override void OnSelectionChanged()
        {
            AddCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(SelectedItemsSummary));
        }

        /// <summary>
        /// True only when at least one selected line has no stock movement line yet.
        /// </summary>
        private bool CanAdd()
        {
            if (_service == null || SelectedItems == null)
                return false;

            return SelectedItems.Any(o => o.StockMovementLineId == null);
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            if (SelectedItems == null)
                return;

            // Lines that already have a movement line are left out, so Add never drafts a second
            // movement for them.
            if (SelectedItems.Where(o => o.StockMovementLineId == null).Any())
            {
                // A new exit movement in Awaited status; CompanyId falls back to 0 when no company
                // is current.
                var stockMovement = new BStockMovementToEdit
                {
                    MovementType = StockMovementType.Exit,
                    CompanyId = _accountStore.CurrentCompany?.Id ?? 0,
                    CreatedByUserId = _accountStore.CurrentUser?.Id,
                    CreatedByUserName = _accountStore.CurrentUserDisplay,
                    ReferenceDate = DateTime.Now,
                    Status = StockMovementStatus.Awaited,
                    Lines = []
                };
                foreach (var item in SelectedItems.Where(o => o.StockMovementLineId == null))
                {
                    // Selected lines without an article are skipped, so the movement can open with
                    // no lines; a missing quantity becomes 0.
                    if (item.ArticleId != null)
                        stockMovement.Lines.Add(new BStockMovementLineToEdit
                        {
                            DevisLigneId = item.DevisLineId,
                            ArticleId = item.ArticleId.Value,
                            ArticleCode = item.Code,
                            ArticleCaption = item.DescomClear,
                            QuantityOrdered = item.Quantite ?? 0,
                        });
                }

                // ActivatorUtilities resolves the view model's other constructor parameters from
                // the app's services and takes the draft movement as the explicit argument.
                var vm = ActivatorUtilities.CreateInstance<StockMovementEditViewModel>(App.CurrentApp.Services, stockMovement);

                // The message is sent whenever the window closes, whether or not the movement was
                // saved, so every recipient refreshes.
                UI.OpenWindow<StockMovementEditView, object>(vm, onClosed: () =>
                {
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockMovementToEdit>());
                });
            }
        }

        public void Receive(EntityChangedMessage<BStockMovementToEdit> message)
        {
            // The returned task is not awaited; the search runs in the background and the method
            // returns at once.
            SearchCommand.ExecuteAsync(null);
        }
    }
}
