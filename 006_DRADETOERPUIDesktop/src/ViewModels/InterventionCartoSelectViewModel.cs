/*
 * Backs a site-selection dialog built on a map view model. The constructor centres the map on the
 * origin site's address and passes it the unplanned-interventions filter flag. Searches are
 * forwarded to the map, and the commands copy site ids from the map's selection, or from all its
 * current items, into ResultSitesIds before invoking CloseAction. The host supplies CloseAction so
 * that closing really happens, then reads ResultSitesIds.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class InterventionCartoSelectViewModel
        : ERPListViewModelBase<SiteToList, DesktopViewSettings>, IDialogResultable<SiteToList>
    {
        private readonly ERPAccountStore _accountStore;


        #region Properties


        [ObservableProperty]
        private SitesCartoViewModel sitesCartoVM;

        [ObservableProperty]
        private SiteToList originSite;

        public override string Title => "Sélection de sites";
        public override string IconKey => "MapMarkerCheckOutline";
        public override string Subtitle => null;
        /// <summary>
        /// Filled only by SelectItem or SelectAllItems; Cancel leaves it untouched, so a cancelled
        /// fresh dialog leaves it null.
        /// </summary>
        public List<int> ResultSitesIds { get; set; }
        public SiteToList Result { get; set; }
        /// <summary>
        /// Defaults to a no-op, so the commands close nothing until the host replaces it.
        /// </summary>
        public Action CloseAction { get; set; } = () => { };
        #endregion

        public InterventionCartoSelectViewModel(IAppLogger appLogger, IDesktopUIService uiService,
            IERPService service, SitesCartoViewModel sitesCartoViewModel, SiteToList originSite,
            ERPAccountStore accountStore, ILocalConfigService<DesktopViewSettings> settingsService,
            bool sitesWithUnplannedInterventionsOnly = false)
            : base(appLogger, uiService, settingsService, service)
        {


            SitesCartoVM = sitesCartoViewModel;
            OriginSite = originSite;
            // originSite is dereferenced here and must not be null.
            sitesCartoViewModel.CentralPointAddress = originSite.AdresseForCarto;
            sitesCartoViewModel.FilterUplannedInterventionsOnly = sitesWithUnplannedInterventionsOnly;

            _accountStore = accountStore;
        }


        #region Overrides
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
        }

        protected override void RefreshCommandsState()
        {
            base.RefreshCommandsState();
        }

        /// <summary>
        /// Les sites proposés sont ceux de la carte : la recherche relance celle de la carte, ce
        /// dialogue n'ayant pas de liste propre.
        /// </summary>
        protected override async Task<BaseSearchResponse<SiteToList>> SearchCoreAsync(CancellationToken token)
        {
            // Awaited so the map's search finishes first; the selection commands later read the
            // map's own item lists, not this method's response.
            await SitesCartoVM.SearchCommand.ExecuteAsync(null);
            return null;
        }


        #endregion


        #region Commands

        [RelayCommand]
        private void Cancel()
        {
            CloseAction();
        }

        [RelayCommand]
        private void SelectItem()
        {
            // With nothing selected the command does nothing and the dialog stays open.
            if (SitesCartoVM.SelectedItems != null && SitesCartoVM.SelectedItems.Any())
            {
                // Id.Value requires every selected site to have an Id, or
                // InvalidOperationException is thrown; the ids go into a new list.
                ResultSitesIds = new(SitesCartoVM.SelectedItems.Select(o => o.Id.Value));
                CloseAction();
            }
        }

        [RelayCommand]
        private void SelectAllItems(ClientToList item)
        {
            if (SitesCartoVM.CurrentItems != null)
            {
                // Takes every item the map currently holds, selected or not, and ToList snapshots
                // them at this moment.
                ResultSitesIds = SitesCartoVM.CurrentItems?.Select(o => o.Id.Value).ToList();
                CloseAction();
            }
        }


        #endregion
    }
}
