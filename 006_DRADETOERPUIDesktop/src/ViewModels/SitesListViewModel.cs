/*
 * Shows a paged, sortable list of sites from the ERP service, with every filter value stored
 * directly in CurrentSettings so that the SaveSettings call after each search persists it. Each
 * filter setter except IsMapVisible calls TriggerDebouncedSearch when its value changes, and
 * SearchCoreAsync then builds a SiteSearchRequest from the filters, the optional Client and the
 * account store's current company and client. Initialization restores the saved sort and page size
 * before running the first search. Add and Edit open windows that send an EntityChangedMessage
 * when closed, which Receive turns into a new search. Command availability depends on the
 * selection and on the current user's Sites_Edit permission, and OnSelectionChanged re-evaluates
 * it.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Fenvanex.Framework.Net.Core.Logging;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    partial class SitesListViewModel : ERPListViewModelBase<
        DRADETO.ERP.Shared.Model.SiteToList,
        SitesListViewSettings>,
        IRecipient<EntityChangedMessage<BSiteToEdit>>
    {
        #region Attributes

        /// <summary>
        /// Static, so other code can read the view's title and subtitle without an instance; the
        /// constructor copies both into Title and Subtitle.
        /// </summary>
        public static readonly string ViewTitle = "Sites";
        public static readonly string ViewSubtitle = "Liste des sites";

        /// <summary>
        /// Supplies the current user for permission checks, the company id sent with every search,
        /// and the client id used when Client is null.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        /// <summary>
        /// Optional client that scopes the list: when set, its Id replaces the account store's
        /// current client id in searches, and the generated Client setter calls OnClientChanged,
        /// which reruns the search.
        /// </summary>
        [ObservableProperty]
        private BClientToEdit? client;

        #endregion Attributes

        #region Constructeur

        /// <summary>
        /// The client defaults to null, which scopes searches by the account store's current
        /// client. A non-null client goes through the generated setter, differs from the initial
        /// null and so calls OnClientChanged, which executes SearchCommand while the object is
        /// still being constructed.
        /// </summary>
        public SitesListViewModel
        (
            IAppLogger<SitesListViewModel> logger,
            IDesktopUIService uIService,
            IERPService service,
            ILocalConfigService<SitesListViewSettings> settingsService,
            ERPAccountStore accountStore,
            BClientToEdit? client = null
        ) : base(logger, uIService, settingsService, service)
        {
            IsEraseFiltersVisible = true;

            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "MapMarkerCheckOutline";

            _accountStore = accountStore;
            Client = client;
        }

        #endregion Constructeur

        #region Public Methods

        /// <summary>
        /// Resets every filter to its default: empty postal code, no alert flags, map hidden, only
        /// active items, empty search term. Each setter whose value actually changes calls
        /// TriggerDebouncedSearch before base.EraseFilters runs.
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

        protected override void InitSort(string defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            // Ignores both arguments and always uses the sort path and direction saved in
            // CurrentSettings, so the list reopens with the user's last sort.
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        protected override async Task InitializeAsync()
        {
            try
            {
                await base.InitializeAsync();

                // Paging is set up only when a page size was saved; with no saved size, the base
                // class's paging is left unchanged.
                if (CurrentSettings.PageSize != null)
                {
                    InitPaging(CurrentSettings.PageSize.Value);
                }

                // The first search runs only after the base initialization and the paging setup,
                // so it uses the restored page size.
                await SearchCommand.ExecuteAsync(null);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed first load does not propagate to
                // the caller.
                Log?.Error(ex);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                // The filter setters call OnPropertyChanged with a name, and the toolkit routes
                // that call here as well, so this override sees those changes too.
                base.OnPropertyChanged(e);

                // Synchronisation des propriétés CurrentSettings avec les valeurs des propriétés de base
                if (e.PropertyName == nameof(PageSize))
                {
                    // Mirrors the base PageSize into the settings so that the next SaveSettings
                    // call in SearchCoreAsync persists it.
                    CurrentSettings.PageSize = PageSize;
                }
            }
            catch (Exception ex)
            {
                Log?.Error(ex);
            }
        }
        #endregion Public Methods

        #region Filtres

        /// <summary>
        /// The filter properties have no backing fields and read and write CurrentSettings
        /// directly. The setter acts only when the value differs, so assigning the same value
        /// raises no notification and starts no search.
        /// </summary>
        public string SearchTerm
        {
            get { return CurrentSettings.SearchTerm; }
            set
            {
                if (CurrentSettings.SearchTerm != value)
                {
                    CurrentSettings.SearchTerm = value;
                    OnPropertyChanged(nameof(SearchTerm));
                    TriggerDebouncedSearch();
                }
            }
        }

        public bool FilterOnlyActiveItems
        {
            get { return CurrentSettings.FilterOnlyActiveItems; }
            set
            {
                if (CurrentSettings.FilterOnlyActiveItems != value)
                {
                    CurrentSettings.FilterOnlyActiveItems = value;
                    OnPropertyChanged(nameof(FilterOnlyActiveItems));
                    TriggerDebouncedSearch();
                }
            }
        }

        /// <summary>
        /// Stored and notified like the other filters but starts no search, because the search
        /// request has no map field.
        /// </summary>
        public bool IsMapVisible
        {
            get { return CurrentSettings.IsMapVisible; }
            set
            {
                if (CurrentSettings.IsMapVisible != value)
                {
                    CurrentSettings.IsMapVisible = value;
                    OnPropertyChanged(nameof(IsMapVisible));
                }
            }
        }

        /// <summary>
        /// The postal code is copied unchanged into request.CodePostal, so after EraseFilters the
        /// request carries an empty string, not null.
        /// </summary>
        public string FilterCodePostal
        {
            get { return CurrentSettings.FilterCodePostal; }
            set
            {
                if (CurrentSettings.FilterCodePostal != value)
                {
                    CurrentSettings.FilterCodePostal = value;
                    OnPropertyChanged(nameof(FilterCodePostal));
                    TriggerDebouncedSearch();
                }
            }
        }

        /// <summary>
        /// Each of the four alert flags maps to exactly one Has... field of the search request.
        /// </summary>
        public bool FilterAlerteInterventionCloche
        {
            get { return CurrentSettings.FilterAlerteInterventionCloche; }
            set
            {
                if (CurrentSettings.FilterAlerteInterventionCloche != value)
                {
                    CurrentSettings.FilterAlerteInterventionCloche = value;
                    OnPropertyChanged(nameof(FilterAlerteInterventionCloche));
                    TriggerDebouncedSearch();
                }
            }
        }

        public bool FilterAlerteInterventionParatonnerre
        {
            get { return CurrentSettings.FilterAlerteInterventionParatonnerre; }
            set
            {
                if (CurrentSettings.FilterAlerteInterventionParatonnerre != value)
                {
                    CurrentSettings.FilterAlerteInterventionParatonnerre = value;
                    OnPropertyChanged(nameof(FilterAlerteInterventionParatonnerre));
                    TriggerDebouncedSearch();
                }
            }
        }

        public bool FilterAlerteCECloche
        {
            get { return CurrentSettings.FilterAlerteCECloche; }
            set
            {
                if (CurrentSettings.FilterAlerteCECloche != value)
                {
                    CurrentSettings.FilterAlerteCECloche = value;
                    OnPropertyChanged(nameof(FilterAlerteCECloche));
                    TriggerDebouncedSearch();
                }
            }
        }

        public bool FilterAlerteCEParatonnerre
        {
            get { return CurrentSettings.FilterAlerteCEParatonnerre; }
            set
            {
                if (CurrentSettings.FilterAlerteCEParatonnerre != value)
                {
                    CurrentSettings.FilterAlerteCEParatonnerre = value;
                    OnPropertyChanged(nameof(FilterAlerteCEParatonnerre));
                    TriggerDebouncedSearch();
                }
            }
        }

        #endregion Filtres

        #region Internal Methods

        protected override async Task<BaseSearchResponse<DRADETO.ERP.Shared.Model.SiteToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            // Starts from the request the base class builds, then adds this list's own filters on
            // top.
            var request = BuildBaseRequest<SiteSearchRequest>();

            request.SearchTerm = SearchTerm;

            // The explicit Client takes priority: a Client with Id 12 sends 12, and with no Client
            // the account store's current client id is sent.
            request.ClientId = Client?.Id ?? _accountStore.CurrentClientId;

            request.AlphaGroup = null;

            // With "only active" off, the request gets null rather than false, so no activity
            // filter is applied instead of asking for inactive sites only.
            request.IsActive = FilterOnlyActiveItems ? true : null;
            request.CompanyId = _accountStore.CurrentCompanyId;

            request.CodePostal = FilterCodePostal;
            request.HasAlerteInterventionCloche = FilterAlerteInterventionCloche;
            request.HasAlerteInterventionParatonnerre = FilterAlerteInterventionParatonnerre;
            request.HasAlerteCECloche = FilterAlerteCECloche;
            request.HasAlerteCEParatonnerre = FilterAlerteCEParatonnerre;

            var result = await _service.Sites_SearchAsync(request, cancelToken);

            // Settings are saved after the service call returns, whether or not the result
            // succeeds; if the call throws, this step is skipped.
            SaveSettings();

            // When HandleApiResult rejects the result, the method returns null.
            if (HandleApiResult(result))
            {
                return result.Data;
            }

            return null;
        }

        /// <summary>
        /// Preset filter choices for callers outside this class; SetFilters maps each value to
        /// exactly one alert flag.
        /// </summary>
        public enum SitesListFiltersToSelect
        {
            AlerteCECloche,
            AlerteCEParatonnerres,
            AlerteInterventionCloche,
            AlerteInterventionParatonnerre,
        }

        public void SetFilters(SitesListFiltersToSelect filtersToSelect)
        {
            // Clearing first leaves only the chosen alert active. For example, AlerteCECloche ends
            // with FilterAlerteCECloche true, the other alerts false and "only active items" on.
            EraseFilters();

            // A value outside the four cases only resets the filters.
            switch (filtersToSelect)
            {
                case SitesListFiltersToSelect.AlerteCECloche:
                    FilterAlerteCECloche = true;
                    break;

                case SitesListFiltersToSelect.AlerteCEParatonnerres:
                    FilterAlerteCEParatonnerre = true;
                    break;

                case SitesListFiltersToSelect.AlerteInterventionCloche:
                    FilterAlerteInterventionCloche = true;
                    break;

                case SitesListFiltersToSelect.AlerteInterventionParatonnerre:
                    FilterAlerteInterventionParatonnerre = true;
                    break;
            }

            // Called explicitly because a setter starts a search only when its value changes.
            TriggerDebouncedSearch();
        }
        #endregion Internal Methods

        #region Section commandes

        partial void OnClientChanged(BClientToEdit? value)
        {
            // The generated hook for Client changes. Execute starts the async search without
            // awaiting it.
            SearchCommand.Execute(null);
        }

        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            // Refreshes the enabled state of these commands, because their CanExecute methods read
            // SelectedItem and the current user.
            AddCommand.NotifyCanExecuteChanged();
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
        }

        private bool CanDeleteSelection()
        {
            // Deleting needs a selected row and a logged-in user; with no user, the command stays
            // disabled.
            if (SelectedItem != null && _accountStore.CurrentUser != null)
            {
                if (_accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit) == true)
                {
                    return true;
                }
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // Captured before the dialog so that the site named in the confirmation is the one
            // deleted, even if the selection changes while the dialog is open.
            var item = SelectedItem;
            if (item != null)
            {
                string message = $"Êtes-vous sûr de vouloir supprimer le site '{item.Nom_Site}' ?" + Environment.NewLine + "(Si des documents comptables ou des interventions sont associés, le sitesera désactivé)";

                if (await UI.ConfirmAsync<ValidationDialogView>(
                    message: message,
                    configure: (vm) =>
                        {
                            vm.IconValidationKey = "DeleteAlertOutline";
                            vm.LabelForValidation = $"Supprimer !";
                        }
                    ))
                {
                    IsBusy = true;
                    // The service reports whether the site was removed or only deactivated, and
                    // the branches below show a message for each outcome, or a failure message for
                    // any other value.
                    var result = await _service.Site_DeleteAsync(item.Id.Value);
                    IsBusy = false;

                    if (HandleApiResult(result))
                    {
                        if (result.Data == DeleteResult.Deleted)
                        {
                            NotifyInfo("Suppression effectuée !");
                        }
                        else if (result.Data == DeleteResult.Deactivated)
                        {
                            NotifyInfo("Désactivation effectuée !");
                        }
                        else
                        {
                            NotifyInfo("Echec de la suppression !");
                        }
                    }

                    // Refreshes the list after every confirmed deletion, even when HandleApiResult
                    // rejected the result.
                    SearchCommand.Execute(null);
                }
            }
        }

        private bool CanAdd()
        {
            // Adding depends only on the service and the user's Sites_Edit permission, not on the
            // selection.
            if (_service != null && _accountStore.CurrentUser is not null)
            {
                if (_accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                    return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // A new site is prefilled with the scoping Client, which may be null, and starts
            // active.
            var editItem = new BSiteToEdit()
            {
                Client = Client,
                IsActive = true
            };

            // The edit item is passed as an extra constructor argument, and the service provider
            // resolves the remaining parameters.
            var siteEditViewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, new object[] { editItem });

            UI.OpenWindow<SiteEditView, object?>
            (
                viewModel: siteEditViewModel,
                onClosed: () =>
                {
                    // Sent however the window closes, saved or cancelled, so Receive always
                    // refreshes the list.
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>());
                }
            );
        }

        public void AddFilesDropped(string[] filePaths)
        {
            // A null or empty drop is ignored silently.
            if (filePaths == null || filePaths.Length == 0) return;

            if (SelectedItem == null)
            {
                NotifyWarning("Veuillez sélectionner un site avant de déposer un fichier.");
                return;
            }

            var fileToEdit = new BERPAppFileToEdit();

            // Links the new files to the selected site through FileLinkType.Site and the site's
            // Id.
            var fileAddViewModel = ActivatorUtilities.CreateInstance<FileAddViewModel>(App.CurrentApp.Services,
                DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Site,
                SelectedItem.Id,
                fileToEdit);

            // Dropping three paths sets IsMultipleFile to true and, after the Clear, leaves
            // exactly three FilesToAdd entries, each with its own new edit item.
            fileAddViewModel.IsMultipleFile = filePaths.Length > 1;
            fileAddViewModel.FilesToAdd.Clear();
            foreach (var path in filePaths)
            {
                fileAddViewModel.FilesToAdd.Add(new FileAddViewModel.FileToAdd
                {
                    SelectedFilePath = path,
                    ItemToEdit = new BERPAppFileToEdit()
                });
            }

            UI.OpenWindow<FileAddView, object?>
            (
                viewModel: fileAddViewModel,
                onClosed: () => { }
            );
        }

        private bool CanEdit()
        {
            // Editing needs only a selected row.
            return SelectedItem != null;
        }

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // The edit item carries only the selected row's Id, none of the list row's other
                // values.
                var editItem = new BSiteToEdit()
                {
                    Id = SelectedItem.Id
                };

                var siteEditViewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, new object[] { editItem });
                UI.OpenWindow<SiteEditView, object?>
                (
                    viewModel: siteEditViewModel,
                    onClosed: () =>
                    {
                        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>());
                    }
                );
            }
        }

        /// <summary>
        /// Export is always enabled, whatever the selection or the user.
        /// </summary>
        private bool CanExportCsv() => true;

        [RelayCommand(CanExecute = nameof(CanExportCsv))]
        private async Task ExportCsv()
        {
            var vm = ActivatorUtilities.CreateInstance<SiteExportDialogViewModel>(App.CurrentApp.Services);
            // Opens the export dialog and awaits its closing; the list is not refreshed
            // afterwards.
            await UI.ShowDialogAsync<SiteExportDialogView, object?>(vm);
        }

        /// <summary>
        /// Recoit un message pour rafraichière la liste.
        /// </summary>
        public void Receive(EntityChangedMessage<BSiteToEdit> message)
        {
            // Every such message reruns the search, whatever it contains, including the ones that
            // Add and Edit send when their windows close.
            SearchCommand.Execute(null);
        }

        #endregion Section commandes
    }
}
