/*
 * Lets the user pick one client of the current company from a searchable list, filtered by active
 * state, and returns it through Result before calling CloseAction. The first search runs in
 * InitializeAsync. Each later change of the state filter, and the closing of each add or edit
 * window opened from here, runs SearchCommand again. Searches are built from the base class
 * request with the company id and the chosen state added.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ClientSelectViewModel : ERPListViewModelBase<ClientToList, DesktopViewSettings>, IDialogResultable<ClientToList>
    {
        #region Private/Protected Properties

        /// <summary>
        /// Supplies the current company id, which scopes every search and is preset on newly added
        /// clients.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        #endregion

        #region Properties

        /// <summary>
        /// Setting this through the generated property runs OnSelectedActiveStateItemChanged, which
        /// starts a new search.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FilterActiveState))]
        private Tuple<ClientActiveState?, string> _selectedActiveStateItem;

        public ClientToList? Result { get; set; }

        /// <summary>
        /// Null for the first, "all states" entry, so the search request then carries no state
        /// filter.
        /// </summary>
        public ClientActiveState? FilterActiveState
        {
            get => SelectedActiveStateItem?.Item1;
        }

        /// <summary>
        /// Defaults to a no-op, so selecting or cancelling before the host assigns a real close
        /// action does nothing instead of throwing.
        /// </summary>
        public Action CloseAction { get; set; } = () => { };

        /// <summary>
        /// The leading entry with a null state comes before every state from
        /// ClientActiveState_GetAll, so index 0 is always the unfiltered choice.
        /// </summary>
        public List<Tuple<ClientActiveState?, string>> ActiveStateItems { get; } =
                new List<Tuple<ClientActiveState?, string>> { new(null, "Tous les états") }
            .Concat(ClientActiveState_GetAll().Select(t => new Tuple<ClientActiveState?, string>(t.Item1, t.Item2)))
            .ToList();

        #endregion

        #region Commands

        [RelayCommand]
        private void SelectItem(ClientToList? item)
        {
            // A command parameter, such as the clicked row, takes precedence over the current
            // selection; if both are null the dialog stays open.
            var result = item ?? SelectedItem;
            if (result != null)
            {
                Result = result;
                CloseAction();
            }
        }

        [RelayCommand]
        private void Add()
        {
            // The new client is prefilled with the current company id, and the callback refreshes
            // the list after the edit window closes.
            var viewModel = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, new BClientToEdit() { CompanyId = _accountStore.CurrentCompanyId });
            UI.OpenWindow<ClientEditView, object>(viewModel, null, false, () => {
                SearchCommand.Execute(null);
            });
        }

        [RelayCommand]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // Only the Id is set on the edit model; the list is searched again when the window
                // closes.
                var viewModel = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, new BClientToEdit() { Id = SelectedItem.Id });
                UI.OpenWindow<ClientEditView, object>(viewModel, null, false, () => {
                    SearchCommand.Execute(null);
                });
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            CloseAction();
        }

        #endregion

        #region Constructors

        public ClientSelectViewModel(IAppLogger logger
                                    , ERPAccountStore accountStore
                                    , IDesktopUIService uiService
                                    , IERPService service
                                    , ILocalConfigService<DesktopViewSettings> settingsService) : base(logger, uiService, settingsService, service)
        {
            Title = "Sélection d'un client";
            _accountStore = accountStore;

            // Assigning the backing field skips the change callback, so no search runs during
            // construction; the first one comes from InitializeAsync.
            _selectedActiveStateItem = ActiveStateItems[0];
        }

        #endregion

        #region Methods

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Runs after the base initialisation, so the initial list already uses the default
            // "all states" filter.
            await SearchCommand.ExecuteAsync(null);

        }

        protected override async Task<BaseSearchResponse<ClientToList>?> SearchCoreAsync(CancellationToken cancelToken)

        {
            // Starts from the base request and then overrides the paging or grouping fields:
            // AlphaGroup is cleared, and ActiveState stays null when "all states" is chosen.
            var request = BuildBaseRequest<ClientSearchRequest>();
            request.AlphaGroup = null;
            request.CompanyId = _accountStore.CurrentCompanyId;
            request.ActiveState = FilterActiveState;

            var response = await _service.Clients_SearchAsync(request, cancelToken);
            // When HandleApiResult rejects the response, null is returned instead of any partial
            // data.
            if (HandleApiResult(response))
            {
                return response.Data;
            }

            return null;
        }

        /// <summary>
        /// Execute does not await, so the selection change returns before the search completes.
        /// </summary>
        partial void OnSelectedActiveStateItemChanged(Tuple<ClientActiveState?, string> value)
        {
            SearchCommand.Execute(null);
        }

        #endregion

        public override void OnSelectionChanged()
        {
        }
    }

}
