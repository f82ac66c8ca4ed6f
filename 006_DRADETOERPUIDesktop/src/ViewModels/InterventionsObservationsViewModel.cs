/*
 * Lists the intervention observations of one site and reloads them whenever the site id changes,
 * when an intervention change message arrives, or once after initialization. SearchCoreAsync asks
 * the ERP service for the observations of SiteId and wraps the returned list in a single response.
 * With no site id, a result rejected by HandleApiResult, or null data, it returns null.
 */
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using HandyControl.Tools.Extension;

namespace DRADETO.ERP.UI.Desktop.ViewModels {
    internal partial class InterventionsObservationsViewModel
        : ERPListViewModelBase<InterventionObservationToList, DesktopViewSettings>
        , IRecipient<EntityChangedMessage<BInterventionToEdit>> {

        /// <summary>
        /// Assigning a different value runs OnSiteIdChanged, which starts a new search.
        /// </summary>
        [ObservableProperty]
        private int? _siteId;

        public InterventionsObservationsViewModel(
            IAppLogger logger,
            IDesktopUIService uIService,
            IERPService service,
            ILocalConfigService<DesktopViewSettings> settingsService)
            : base(logger, uIService, settingsService, service) {
            Title = "Observations des interventions";
            Subtitle = "Liste des observations des interventions";
            IconKey = "AccountGroup";
        }

        protected override async Task InitializeAsync() {
            await base.InitializeAsync();
            // The first search runs only after base initialization has completed.
            await SearchCommand.ExecuteAsync(null);
        }

        protected override async Task<BaseSearchResponse<InterventionObservationToList>?> SearchCoreAsync(CancellationToken cancelToken) {
            if (SiteId.HasValue) {
                var apiResult = await _service.InterventionsObservations_GetBySiteIdAsync(SiteId.Value);
                if (this.HandleApiResult(apiResult)) {
                    // Retour d'une liste d'observations
                    if (apiResult.Data != null) {
                        var response = new InterventionsObservationSearchResponse();
                        response.Items = apiResult.Data;
                        // The whole list arrives in one call, so the total equals the number of
                        // items returned.
                        response.TotalItemsCount = apiResult.Data.Count;
                        return response;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The generated setter calls this only when the value actually changes, so setting the
        /// same id again does not reload.
        /// </summary>
        partial void OnSiteIdChanged(int? value) {
            SearchCommand.Execute(null);  // Refresh list
        }

        public override void OnSelectionChanged() {
            base.OnSelectionChanged();
        }

        /// <summary>
        /// Any intervention change reloads the current site's observations, whichever intervention
        /// it concerns.
        /// </summary>
        public void Receive(EntityChangedMessage<BInterventionToEdit> message) {
            SearchCommand.Execute(null);  // Refresh list
        }
    }
}
