/*
 * Dialog view model that lists quotes so the user can pick one. Construction keeps the account
 * store and an optional client id, and sorts by quote number unless a sort column is already set.
 * Initialization runs a search straight away. Each search asks the service for the current
 * company's quotes in the accepted or invoiced states, passing the client id along. Choosing a row
 * stores it in Result and calls CloseAction; cancelling only calls CloseAction.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class DevisSelectViewModel : ERPListViewModelBase<DevisToList, DesktopViewSettings>, IDialogResultable<DevisToList>
    {
        private readonly ERPAccountStore _accountStore;

        public class DevisSelectViewModelParams
        {
            public int? ClientId { get; set; }
        }

        /// <summary>
        /// Copied from the parameters at construction and sent unchanged with every search; it may
        /// be null.
        /// </summary>
        private int? _clientId;

        // =======================================================
        // RESULT / CLOSE
        // =======================================================
        public DevisToList Result { get; set; }

        /// <summary>
        /// Defaults to a no-op, so selecting or cancelling before the host assigns a real close
        /// action does not throw.
        /// </summary>
        public Action CloseAction { get; set; } = new Action(() => { });

        // =======================================================
        // CTor
        // =======================================================
        public DevisSelectViewModel(
            IAppLogger logger,
            ERPAccountStore accountStore,
            IDesktopUIService uiService,
            IERPService service,
            ILocalConfigService<DesktopViewSettings> settingsService,
            DevisSelectViewModelParams devisSelectViewModelParams)
            : base(logger, uiService, settingsService, service)
        {
            Title = "Sélection d'un devis";

            _accountStore = accountStore;

            _clientId = devisSelectViewModelParams.ClientId;

            // Très important : sinon la liste des répertoires reste focus !
            SelectedDirectoryItem = null;

            // Keeps a sort column that is already set and falls back to the quote number only when
            // it is null or empty.
            if (string.IsNullOrEmpty(SortMemberPath))
            {
                SortMemberPath = nameof(DevisToList.NumeroDevis);
            }
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Runs the first search after base initialization so that the list is filled when the
            // dialog opens.
            await SearchCommand.ExecuteAsync(null);
        }

        protected override async Task<BaseSearchResponse<DevisToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            DevisSearchRequest request = BuildBaseRequest<DevisSearchRequest>();
            request.CompanyId = _accountStore.CurrentCompanyId;
            request.ClientId = _clientId;
            // Only quotes whose status is Accepte or Facture are requested.
            request.StatutList = [DRADETO.ERP.Shared.Enums.StatutDevis.Accepte, DRADETO.ERP.Shared.Enums.StatutDevis.Facture];

            ApiResult<DevisSearchResponse?> result = await _service.Devis_SearchAsync(request, cancelToken);
            // Returns null instead of the data when HandleApiResult rejects the result.
            return HandleApiResult(result) ? result.Data : null;
        }

        [RelayCommand]
        private void SelectItem(DevisToList? devis)
        {
            // A row passed as the command parameter takes precedence over the current selection.
            // When both are null, nothing happens and the dialog stays open.
            DevisToList? item = devis ?? SelectedItem;
            if (item != null)
            {
                Result = item;
                CloseAction();
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            // Closes without assigning Result.
            CloseAction();
        }

        /// <summary>
        /// Left empty, so a change of selection triggers nothing here.
        /// </summary>
        public override void OnSelectionChanged()
        {
        }
    }
}
