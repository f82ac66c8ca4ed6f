/*
 * Serves a fixed set of sites handed in by the caller as one unpaged search result, and opens a
 * site in an edit window either from the current selection (Edit) or from a site passed as a
 * command parameter (ShowSite). Both paths build a BSiteToEdit holding only the site id, create
 * SiteEditViewModel through the application's service provider, and on window close send an
 * EntityChangedMessage on the default weak messenger. Receive answers that message by rerunning
 * the search. The class also carries the dialog contract (Result, CloseAction), and Cancel relies
 * on CloseAction being set by whoever shows the view.
 */
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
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
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HandyControl.Tools.Extension;
using HandyControl.Data;

namespace DRADETO.ERP.UI.Desktop.ViewModels {
    internal partial class InterventionsCartoListViewModel
        : ERPListViewModelBase<SiteToList, SitesCartoViewSettings>
        , IDialogResultable<SiteToList> {

        /// <summary>
        /// The `new` modifier hides the base class's static title members; the constructor copies
        /// these values into Title and Subtitle.
        /// </summary>
        public static readonly new string ViewTitle = "Cartographie";
        public static readonly new string ViewSubtitle = "Cartographie des sites";

        private readonly ERPAccountStore _accountStore;

        [ObservableProperty]
        private List<SiteToList> _sitesToDisplay;

        /// <summary>
        /// Cancel invokes CloseAction directly, so the caller must assign it before the cancel
        /// command can run.
        /// </summary>
        public SiteToList Result { get; set; }
        public Action CloseAction { get; set; }

        public InterventionsCartoListViewModel(
            IAppLogger<InterventionsCartoListViewModel> logger,
            IDesktopUIService uIService,
            IERPService service,
            ILocalConfigService<SitesCartoViewSettings> settingsService,
            ERPAccountStore accountStore,
            List<SiteToList> sitesToDisplay)
            : base(logger, uIService, settingsService, service) {
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "MapMarkerCheckOutline";
            _accountStore = accountStore;
            // Makes all caller-supplied sites fit on one page; for example, 250 sites give a
            // single page of 250.
            PageSize = int.MaxValue;
            // The sites come from the caller through the constructor; the search hands them to the
            // list (CurrentItems) beside the map.
            SitesToDisplay = sitesToDisplay;
        }

        protected override void InitializeDefaultState() {
            base.InitializeDefaultState();
        }

        protected override async Task InitializeAsync() {
            await base.InitializeAsync();
        }

        /// <summary>
        /// With no search backend, the response is the sites given by the caller (SitesToDisplay),
        /// so the list and the map clicks find them in CurrentItems.
        /// </summary>
        protected override async Task<BaseSearchResponse<SiteToList>?> SearchCoreAsync(CancellationToken cancelToken) {
            // When SitesToDisplay is null, Items stays null and TotalItemsCount falls back to 0.
            return new SiteSearchResponse { Items = SitesToDisplay, TotalItemsCount = SitesToDisplay?.Count ?? 0 };
        }

        public override void OnSelectionChanged() {
            base.OnSelectionChanged();
            // Edit's CanExecute reads SelectedItem, so it is re-evaluated on each selection
            // change; without this the command would keep its previous enabled state.
            EditCommand.NotifyCanExecuteChanged();
        }

        private bool CanEdit() => SelectedItem != null;

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit() {
            if (SelectedItem != null) {
                // Open edit form
                var item = new BSiteToEdit {
                    Id = SelectedItem.Id
                };
                // ActivatorUtilities resolves the view model's other constructor parameters from
                // App.CurrentApp.Services and passes item as an explicit argument.
                var formViewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, item);
                // onClosed runs on every close, whether or not the site was saved, so each edit
                // window ends with a refresh message.
                UI.OpenWindow<SiteEditView, object>(formViewModel, null, onClosed: () => {
                    // Manually trigger the send
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>());
                });
            }
        }

        public void Receive(EntityChangedMessage<BSiteToEdit> message) {
            // The search reads SitesToDisplay again, so the refreshed list holds whatever that
            // property references at that moment.
            SearchCommand.Execute(null);  // Refresh list
        }

        private bool CanShowSite(SiteToList site) => site != null;

        /// <summary>
        /// Unlike Edit, this command takes its site as the command parameter instead of reading
        /// SelectedItem, so it works without changing the selection.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanShowSite))]
        private void ShowSite(SiteToList site) {
            if (site != null) {
                // Open edit form
                var item = new BSiteToEdit {
                    Id = site.Id
                };
                var formViewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, item);
                UI.OpenWindow<SiteEditView, object>(formViewModel, null, onClosed: () => {
                    // Manually trigger the send
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>());
                });
            }
        }


        #region ICommands ##################################################################

        // Cancel
        [RelayCommand]
        private void Cancel() {
            // We keep SelectedItems as it is
            CloseAction.Invoke();
        }

        #endregion
    }
}
