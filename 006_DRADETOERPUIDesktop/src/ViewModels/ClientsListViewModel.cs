/*
 * Backs a WPF list of clients: each filter property reads and writes the persisted view settings
 * and asks for a debounced search, and SearchCoreAsync builds a client search request from those
 * settings and the current company, saving the settings after every call. Selection changes
 * refresh the add, edit and delete commands, whose availability depends on the selection and on
 * the current user's create/delete right. Add and Edit open an edit window whose callback
 * broadcasts an EntityChangedMessage, and Receive answers that message by re-running the search,
 * as a confirmed delete also does. Initialization applies the saved page size before the first
 * search.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ClientsListViewModel : ERPListViewModelBase<ClientToList, ClientsListViewSettings>, IRecipient<EntityChangedMessage<BClientToEdit>>
    {
        /// <summary>
        /// Supplies the current company used to scope searches and the current user whose rights
        /// gate the add and delete commands.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        /// <summary>
        /// Static, so the title and subtitle can be read without an instance; the constructor
        /// copies them into Title and Subtitle.
        /// </summary>
        public static readonly string ViewTitle = "Clients";
        public static readonly string ViewSubtitle = "Liste des clients";
        /// <summary>
        /// Restores every filter of this view to its default, with the active-only filter
        /// defaulting to true rather than false. Each setter below calls TriggerDebouncedSearch, so
        /// each assignment requests a search; base.EraseFilters runs only after the local settings
        /// are reset.
        /// </summary>
        protected override void EraseFilters()
        {
            FilterCodePostal = string.Empty;
            FilterAlerteInterventionCloche = false;
            FilterAlerteInterventionParatonnerre = false;
            FilterAlerteCECloche = false;
            FilterAlerteCEParatonnerre = false;
            IsMapVisible = false;
            FilterOnlyActiveItems = true;
            SearchTerm = string.Empty;
            base.EraseFilters();
        }

        public ClientsListViewModel(IAppLogger<ClientsListViewModel> logger, 
            IDesktopUIService uIService,
            IERPService service,
            ILocalConfigService<ClientsListViewSettings> settingsService,
            ERPAccountStore accountStore)
            : base(logger, uIService, settingsService, service)
        {
            IsEraseFiltersVisible = true;
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "AccountMultipleOutline";

            _accountStore = accountStore;
        }

        /// <summary>
        /// Ignores the defaults passed in and hands the base the sort path and direction stored in
        /// the settings, so the last used sort comes back when the view opens.
        /// </summary>
        protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        #region Initialization
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Only a saved page size overrides paging. It is applied before the first search so
            // that search already uses it.
            if (CurrentSettings.PageSize != null)
            {
                InitPaging(CurrentSettings.PageSize);
            }
            await SearchCommand.ExecuteAsync(null);
        }

        #endregion

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Copies every PageSize change into the settings, so the next SaveSettings call
            // persists it.
            if (e.PropertyName == nameof(PageSize))
            {
                CurrentSettings.PageSize = PageSize;
            }
        }

        /// <summary>
        /// Like the filter properties below, this keeps no field of its own: the value lives in
        /// CurrentSettings, so it is saved and restored with the settings.
        /// </summary>
        public string SearchTerm
        {
            get => CurrentSettings.SearchTerm;
            set
            {
                CurrentSettings.SearchTerm = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }
        public bool FilterOnlyActiveItems
        {
            get => CurrentSettings.FilterOnlyActiveItems;
            set
            {
                CurrentSettings.FilterOnlyActiveItems = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }
        public bool IsMapVisible
        {
            get => CurrentSettings.IsMapVisible;
            set
            {
                CurrentSettings.IsMapVisible = value;
                OnPropertyChanged();
            }
        }

        public string FilterCodePostal
        {
            get => CurrentSettings.FilterCodePostal;
            set
            {
                CurrentSettings.FilterCodePostal = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }
        public bool FilterAlerteInterventionCloche
        {
            get => CurrentSettings.FilterAlerteInterventionCloche;
            set
            {
                CurrentSettings.FilterAlerteInterventionCloche = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }
        public bool FilterAlerteInterventionParatonnerre
        {
            get => CurrentSettings.FilterAlerteInterventionParatonnerre;
            set
            {
                CurrentSettings.FilterAlerteInterventionParatonnerre = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }
        public bool FilterAlerteCECloche
        {
            get => CurrentSettings.FilterAlerteCECloche;
            set
            {
                CurrentSettings.FilterAlerteCECloche = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        public bool FilterAlerteCEParatonnerre
        {
            get => CurrentSettings.FilterAlerteCEParatonnerre;
            set
            {
                CurrentSettings.FilterAlerteCEParatonnerre = value;
                OnPropertyChanged();
                TriggerDebouncedSearch();
            }
        }

        #region Métier

        protected override async Task<BaseSearchResponse<ClientToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var searchRequest = BuildBaseRequest<ClientSearchRequest>();
            searchRequest.SearchTerm = SearchTerm;
            searchRequest.AlphaGroup = null;
            // IsActive is true only when the active-only box is checked; otherwise it stays null
            // instead of being set to false.
            searchRequest.IsActive = FilterOnlyActiveItems ? true : null;
            // Limits the search to the company currently selected in the account store.
            searchRequest.CompanyId = _accountStore.CurrentCompanyId;
            searchRequest.CodePostal = FilterCodePostal;

            var Result = await _service.Clients_SearchAsync(searchRequest, cancelToken);

            // Settings are saved after every search, whatever its outcome, so filters, sort and
            // page size persist even when the call fails or is cancelled.
            SaveSettings();

            if (HandleApiResult(Result))
            {
                return Result.Data;
            }
            else //Erreur ou annulation
            {
                return null;
            }
        }
        #endregion

        #region Edit/Add Item commands

        /// <summary>
        /// The CanExecute checks of these commands read SelectedItem, so each command must be
        /// re-evaluated whenever the selection changes.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            AddCommand.NotifyCanExecuteChanged();
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Deleting needs a selected client, a logged-in user and the Clients_CreateDelete right;
        /// if any one is missing the command is disabled.
        /// </summary>
        private bool CanDeleteSelection()
        {
            if (SelectedItem != null
                && _accountStore.CurrentUser != null
                && _accountStore.CurrentUser.HasPermission(AccessRights.Clients_CreateDelete))
            {
                return true;
            }
            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // SelectedItem is read once into a local, so a selection change while the confirmation
            // dialog is open does not change which client is deleted.
            var item = SelectedItem;
            if (item != null)
            {
                var msg = $"Êtes-vous sûr de vouloir supprimer le client '{item.Nom}' ?" + Environment.NewLine + "(Si des sites ou des documents comptables sont associés, le client sera désactivé)";

                if (await UI.ConfirmAsync<ValidationDialogView>(msg,
                    vm =>
                    {
                        vm.IconValidationKey = "DeleteAlertOutline";
                        vm.LabelForValidation = "Supprimer !";
                    }))
                {
                    IsBusy = true;

                    var Result = await _service.Client_DeleteAsync(item.Id.Value);

                    IsBusy = false;
                    if (HandleApiResult(Result))
                    {
                        // The server can either delete the client or only deactivate it; any other
                        // result value is reported as a failed deletion.
                        switch (Result.Data)
                        {
                            case Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deleted:
                                NotifyInfo("Suppression effectuée !");
                                break;
                            case Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deactivated:
                                NotifyInfo("Désactivation effectuée !");
                                break;
                            default:
                                NotifyInfo("Echec de la suppression !");
                                break;
                        }
                    }
                    // The list is refreshed after every confirmed delete, even when
                    // HandleApiResult reports a failure.
                    SearchCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Unlike delete, adding does not need a selection, only the service and the
        /// Clients_CreateDelete right.
        /// </summary>
        private bool CanAdd()
        {
            if (_service != null
                && _accountStore.CurrentUser != null
                && _accountStore.CurrentUser.HasPermission(AccessRights.Clients_CreateDelete))
            {
                return true;
            }
            return false;
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // A new client starts active and has no Id.
            var toEdit = new BClientToEdit() { IsActive = true };
            var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, toEdit);
            // The callback given to OpenWindow broadcasts an EntityChangedMessage, which Receive
            // below turns into a fresh search.
            UI.OpenWindow<ClientEditView, object?>(vm, null, false, () =>
            {
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BClientToEdit>());
            });
        }

        /// <summary>
        /// Editing only needs a selection; unlike add and delete, no right is checked here.
        /// </summary>
        private bool CanEdit()
        {
            return SelectedItem != null;
        }

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // Only the Id of the selected row is passed to the edit view model, not the other
                // list fields.
                var toEdit = new BClientToEdit() { Id = SelectedItem.Id };
                var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, toEdit);
                UI.OpenWindow<ClientEditView, object?>(vm, null, false, () =>
                {
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BClientToEdit>());
                });
            }
        }

        /// <summary>
        /// Whatever the message holds, any client change re-runs the whole search with the current
        /// filters.
        /// </summary>
        public void Receive(EntityChangedMessage<BClientToEdit> message)
        {
            SearchCommand.Execute(null);
        }
        #endregion

    }
}
