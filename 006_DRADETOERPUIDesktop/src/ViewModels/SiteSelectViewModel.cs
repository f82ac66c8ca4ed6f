/*
 * Dialog view model that lists the sites of the current company, optionally narrowed to one
 * client, and hands the chosen site back through Result. On initialization it runs a search, which
 * SearchCoreAsync turns into a site search request. Selecting a site sets Result and then calls
 * CloseAction, while Cancel calls CloseAction only. Add and Edit open a site edit window and pass
 * it a callback that reruns the search.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using HandyControl.Tools.Extension;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class SiteSelectViewModel
        : ERPListViewModelBase<SiteToList, DesktopViewSettings>,
          IDialogResultable<SiteToList>
    {
        private readonly ERPAccountStore _accountStore;

        public SiteToList? Result { get; set; }
        /// <summary>
        /// Null means no client filter, and the value goes straight into the search request.
        /// </summary>
        public int? _clientId { get; set; }
        /// <summary>
        /// Defaults to a no-op, so the host must assign it for Select or Cancel to close the
        /// dialog.
        /// </summary>
        public Action CloseAction { get; set; } = () => { };

        public SiteSelectViewModel(
            IAppLogger logger,
            ERPAccountStore accountStore,
            IDesktopUIService uiService,
            IERPService service,
            ILocalConfigService<DesktopViewSettings> settingsService,
            int? clientId = null)
            : base(logger, uiService, settingsService, service)
        {
            Title = "Sélection d'un site";
            _accountStore = accountStore;
            _clientId = clientId;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Runs the first search right after base initialization, so the list is filled when
            // the dialog opens.
            await SearchCommand.ExecuteAsync(null);
        }

        protected override async Task<BaseSearchResponse<SiteToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var request = BuildBaseRequest<SiteSearchRequest>();
            // These values are forced whatever the base request holds, and the company always
            // comes from the account store.
            request.AlphaGroup = null;
            request.CompanyId = _accountStore.CurrentCompanyId;
            request.ClientId = _clientId;
            request.AlerteFiltersAndMode = false;

            var result = await _service.Sites_SearchAsync(request, cancelToken);
            // Data is returned only when HandleApiResult gives exactly true; false or null yields
            // null.
            if (HandleApiResult(result) == true)
            {
                return result.Data;
            }
            return null;
        }

        [RelayCommand]
        private void SelectItem(SiteToList? item)
        {
            // The command parameter wins over SelectedItem; if both are null, nothing happens and
            // the dialog stays open.
            SiteToList? siteToReturn = item ?? SelectedItem;
            if (siteToReturn is not null)
            {
                Result = siteToReturn;
                CloseAction();
            }
        }

        [RelayCommand]
        private void Add()
        {
            var site = new BSiteToEdit { CompanyId = _accountStore.CurrentCompanyId };
            var viewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, site);
            this.UI.OpenWindow<SiteEditView, object>(viewModel, null, false, () => SearchCommand.Execute(null), null);
        }

        [RelayCommand]
        private void Edit()
        {
            if (SelectedItem is not null)
            {
                // Only the Id is set on the object given to the edit view model.
                var site = new BSiteToEdit { Id = SelectedItem.Id };
                var viewModel = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, site);
                this.UI.OpenWindow<SiteEditView, object>(viewModel, null, false, () => SearchCommand.Execute(null), null);
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            // Result is left as it was, so it stays null unless a site was selected before.
            CloseAction();
        }

        public override void OnSelectionChanged()
        {
        }
    }
}
