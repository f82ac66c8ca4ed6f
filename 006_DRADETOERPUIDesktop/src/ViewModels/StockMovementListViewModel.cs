/*
 * View model behind the stock movement list. Its filter properties (search text, movement type,
 * status checkboxes, date range) read from and write to the persisted CurrentSettings object, and
 * each change starts a debounced search. SearchCoreAsync builds a request from those filters plus
 * the current company, calls the service, writes the checkbox states back into the settings and
 * saves them. The commands open edit or receipt windows, or cancel the selected movement after
 * confirmation. A successful window broadcasts an EntityChangedMessage, and this instance is
 * registered to receive it, so the list reloads.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class StockMovementListViewModel
        : ERPListViewModelBase<StockMovementToList, StockMovementListViewSettings>, IRecipient<EntityChangedMessage<BStockMovementToEdit>>
    {
        #region Identité visuelle

        public override string Title => "Mouvements & Réceptions";
        public override string Subtitle => "Journal des mouvements de stock et gestion des réceptions";
        public override string IconKey => "TransitConnection";
        /// <summary>
        /// Static counterpart of IconKey, built from the same geometry key.
        /// </summary>
        public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry("TransitConnection");

        #endregion

        #region Filtres

        /// <summary>
        /// Supplies the company id used for searches and new movements, and the current user
        /// recorded on new movements.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        /// <summary>
        /// Stored only in CurrentSettings; the setter does not call SaveSettings, so the value is
        /// persisted when SearchCoreAsync saves at the end of a search.
        /// </summary>
        public string? SearchTerm
        {
            get => CurrentSettings.SearchTerm;
            set
            {
                CurrentSettings.SearchTerm = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        public StockMovementType? SelectedType
        {
            get => CurrentSettings.SelectedType;
            set
            {
                CurrentSettings.SelectedType = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Filled once with every value of StockMovementType for the type selector.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StockMovementType> _movementTypes = new(Enum.GetValues(typeof(StockMovementType)).Cast<StockMovementType>());


        /// <summary>
        /// Built lazily on first read; later reads return the same item instances, which the
        /// constructor's PropertyChanged handlers are attached to.
        /// </summary>
        private List<StatutFilterItem<StockMovementStatus>>? _availableStatuts;
        public List<StatutFilterItem<StockMovementStatus>> AvailableStatuts
        {
            get
            {
                if (_availableStatuts == null)
                {
                    // Each checkbox takes its saved state from the (status, selected) tuples in
                    // settings and falls back to a default when no tuple matches. With an empty
                    // saved list, Awaited, Cancelled and Validated start checked and
                    // PartiallyReceived starts unchecked.
                    _availableStatuts =
                        [
                            new StatutFilterItem<StockMovementStatus>(StockMovementStatus.Awaited, StockMovementStatus.Awaited.StockMovementStatus_GetLabel())
                            {
                                IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o=>o.Item1 == StockMovementStatus.Awaited)?.Item2 ?? true},
                            new StatutFilterItem<StockMovementStatus>(StockMovementStatus.Cancelled, StockMovementStatus.Cancelled.StockMovementStatus_GetLabel())
                            {
                                IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o=>o.Item1 == StockMovementStatus.Cancelled)?.Item2 ?? true},
                            new StatutFilterItem<StockMovementStatus>(StockMovementStatus.PartiallyReceived, StockMovementStatus.PartiallyReceived.StockMovementStatus_GetLabel())
                            {
                                IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o=>o.Item1 == StockMovementStatus.PartiallyReceived)?.Item2 ?? false},
                            new StatutFilterItem<StockMovementStatus>(StockMovementStatus.Validated, StockMovementStatus.Validated.StockMovementStatus_GetLabel())
                            {
                                IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o=>o.Item1 == StockMovementStatus.Validated)?.Item2 ?? true}                           ];
                }
                return _availableStatuts;
            }
            set
            {
                // Replaces the saved tuples with one (status, selected) tuple per item in value.
                CurrentSettings.AvailableStatuts = [];
                foreach (var item in value)
                {
                    CurrentSettings.AvailableStatuts.Add(new Tuple<StockMovementStatus, bool>(item.Value, item.IsSelected));
                }
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        public DateTime? DateFrom
        {
            get => CurrentSettings.DateFrom;
            set
            {
                CurrentSettings.DateFrom = value;
                // Unlike SearchTerm and SelectedType, date changes are saved to disk immediately.
                SaveSettings();
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        public DateTime? DateTo
        {
            get => CurrentSettings.DateTo;
            set
            {
                CurrentSettings.DateTo = value;
                SaveSettings();
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        protected override void EraseFilters()
        {
            SearchTerm = string.Empty;
            // Uses midnight on the first day of the current month.
            DateFrom = new(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Must run after DateFrom is set: adding one month and subtracting one day gives the
            // last day of that month, for example day 30 in a 30-day month.
            DateTo = DateFrom.Value.AddMonths(1).AddDays(-1);
            SelectedType = null;
            foreach (var item in AvailableStatuts)
            {
                // Every status ends up checked here, including PartiallyReceived, which is
                // unchecked by default. Each change also fires the checkbox handlers that trigger
                // a search.
                item.IsSelected = true;
            }

            base.EraseFilters();
        }

        #endregion

        public StockMovementListViewModel(
            IAppLogger<StockMovementListViewModel> logger,
            IDesktopUIService uiService,
            IERPService service,
            ILocalConfigService<StockMovementListViewSettings> settingsService,
            ERPAccountStore accountStore) : base(logger, uiService, settingsService, service)
        {
            IsEraseFiltersVisible = true;
            _accountStore = accountStore;

            // Registers every IRecipient interface this class implements, so
            // EntityChangedMessage<BStockMovementToEdit> is routed to the Receive(message)
            // handler. The default messenger holds the recipient weakly.
            WeakReferenceMessenger.Default.RegisterAll(this);

            // Reading AvailableStatuts here builds the cached list. Toggling any checkbox then
            // starts a debounced search, even though the list setter is never called.
            foreach (var item in AvailableStatuts)
            {
                item.PropertyChanged += (_, _) => TriggerDebouncedSearch();
            }
        }

        protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            // Ignores the arguments and always restores the sort column and direction saved in
            // settings.
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        /// <summary>
        /// Settings are loaded before paging is configured from the saved page size. Base
        /// initialisation then runs before the first search.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            LoadSettings();

            if (CurrentSettings.PageSize.HasValue)
                InitPaging(CurrentSettings.PageSize.Value);

            await base.InitializeAsync();
            await SearchCommand.ExecuteAsync(null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(PageSize))
            {
                // Only copies the new size into settings; it is written to disk at the next
                // SaveSettings call, such as the one after a search.
                CurrentSettings.PageSize = PageSize;
            }
        }

        protected override async Task<BaseSearchResponse<StockMovementToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var request = BuildBaseRequest<StockMovementSearchRequest>();
            request.SearchTerm = SearchTerm;
            // Falls back to company id 0 when no company is selected.
            request.CompanyId = _accountStore.CurrentCompany?.Id ?? 0;
            request.MovementType = SelectedType;
            // Only checked statuses are sent; with none checked, the request carries an empty
            // list.
            request.StatutList = AvailableStatuts.Where(o => o.IsSelected).Select(o => o.Value).ToList();
            request.DateFrom = DateFrom;
            request.DateTo = DateTo;

            var response = await _service.StockMovement_SearchAsync(request);

            // Snapshots the checkbox states after the service call, so the saved filter matches
            // the search that just ran.
            CurrentSettings.AvailableStatuts = [];
            foreach (var item in AvailableStatuts)
            {
                CurrentSettings.AvailableStatuts.Add(new Tuple<StockMovementStatus, bool>(item.Value, item.IsSelected));
            }

            SaveSettings();

            // The result's data is returned only when HandleApiResult accepts the response;
            // otherwise null is returned.
            return HandleApiResult(response)
                    ? response.Data!
                    : null;
        }

        /// <summary>
        /// Re-evaluates the commands whose availability depends on SelectedItem. Add is left out
        /// because CanAdd does not use the selection.
        /// </summary>
        public override void OnSelectionChanged()
        {
            EditCommand.NotifyCanExecuteChanged();
            ReceiveCommand.NotifyCanExecuteChanged();
            CancelMovementCommand.NotifyCanExecuteChanged();
        }

        private bool CanAdd()
        {
            return _service != null;
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // New movements start as Awaited, dated now, with an empty line collection and the
            // current company and user (company id 0 when none).
            var model = new BStockMovementToEdit
            {
                CompanyId = _accountStore.CurrentCompany?.Id ?? 0,
                CreatedByUserId = _accountStore.CurrentUser?.Id,
                CreatedByUserName = _accountStore.CurrentUserDisplay,
                ReferenceDate = DateTime.Now,
                Status = StockMovementStatus.Awaited,
                Lines = new ObservableCollection<BStockMovementLineToEdit>()
            };

            // The DI container builds the edit view model and passes model as an extra constructor
            // argument.
            var vm = ActivatorUtilities.CreateInstance<StockMovementEditViewModel>(App.CurrentApp!.Services!, model);
            // On success, broadcasts the change message that this instance receives and answers by
            // reloading the list.
            UI.OpenWindow<StockMovementEditView, object>(vm, onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockMovementToEdit>()));
        }

        private bool CanEdit() => SelectedItem != null;

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // Only the Id of the selected row is set on the model passed to the edit window.
                var model = new BStockMovementToEdit
                {
                    Id = SelectedItem.Id
                };

                var vm = ActivatorUtilities.CreateInstance<StockMovementEditViewModel>(App.CurrentApp!.Services!, model);
                UI.OpenWindow<StockMovementEditView, object>(vm, onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockMovementToEdit>()));
            }
        }

        /// <summary>
        /// Only stock entries and transfers that are still Awaited or PartiallyReceived can be received. Any
        /// other type or status disables the command.
        /// </summary>
        private bool CanReceive()
        {
            if (SelectedItem != null)
            {
                // On peut réceptionner les entrées et les transferts en attente ou partiellement reçus
                if ((SelectedItem.Status == StockMovementStatus.Awaited || SelectedItem.Status == StockMovementStatus.PartiallyReceived))
                {
                    return SelectedItem.MovementType == StockMovementType.Entry || SelectedItem.MovementType == StockMovementType.Transfer;
                }
            }
            return false;
        }

        [RelayCommand(CanExecute = nameof(CanReceive))]
        private void Receive()
        {
            if (SelectedItem != null)
            {
                var model = new BStockMovementToEdit
                {
                    Id = SelectedItem.Id
                };

                // Same flow as Edit, but opens the receipt view model and window.
                var vm = ActivatorUtilities.CreateInstance<StockMovementReceiptViewModel>(App.CurrentApp!.Services!, model);
                    UI.OpenWindow<StockMovementReceiptView, object>(vm, onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockMovementToEdit>()));
            }
        }

        /// <summary>
        /// Unlike CanReceive, cancelling does not depend on the movement type.
        /// </summary>
        private bool CanCancelMovement()
        {
            // Only Awaited or PartiallyReceived movements can be cancelled.
            return SelectedItem != null && (SelectedItem.Status == StockMovementStatus.Awaited || SelectedItem.Status == StockMovementStatus.PartiallyReceived);
        }

        [RelayCommand(CanExecute = nameof(CanCancelMovement))]
        private async Task CancelMovementAsync()
        {
            if (SelectedItem != null)
            {
                // Shows a confirmation dialog with a custom icon and button label; if it is
                // declined, nothing else happens.
                if (await UI.ConfirmAsync<ValidationDialogView>("Annuler le mouvement de stock '" + SelectedItem.Reference + "' ?", vm =>
                {
                    vm.IconValidationKey = "Close";
                    vm.LabelForValidation = "Annuler le mouvement";
                }))
                {
                    IsBusy = true;
                    var response = await _service.StockMovement_CancelAsync(SelectedItem.Id);
                    IsBusy = false;
                    // Success requires a non-null response, IsSuccess set and Data true; any other
                    // outcome shows the error notice.
                    if (response?.IsSuccess == true && response.Data)
                    {
                        NotifySuccess("Mouvement annulé avec succès.");
                        // Reloads directly here rather than by broadcasting a change message.
                        await SearchCommand.ExecuteAsync(null);
                    }
                    else
                    {
                        NotifyError("Erreur lors de l'annulation du mouvement.");
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the messenger. It overloads the name of the parameterless Receive command
        /// method and is async void because the IRecipient handler returns void.
        /// </summary>
        public async void Receive(EntityChangedMessage<BStockMovementToEdit> message)
        {
            await SearchCommand.ExecuteAsync(null);
        }
    }
}
