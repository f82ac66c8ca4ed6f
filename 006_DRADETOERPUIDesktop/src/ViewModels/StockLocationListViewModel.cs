/*
 * Lists the current company's stock locations and lets the user add, edit or delete them. Each
 * search fetches the whole list in one service call, saves the view settings and wraps the list in
 * a search response for the base list logic. Add and Edit open an edit window, and its success
 * callback sends an EntityChangedMessage. Receive gets that message and runs the search again.
 * Page size and sort are read from CurrentSettings and page size is written back, so settings
 * persist between sessions.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class StockLocationListViewModel : ERPListViewModelBase<DRADETO.ERP.Shared.Model.StockLocationToList, StockLocationListViewSettings>,
        CommunityToolkit.Mvvm.Messaging.IRecipient<EntityChangedMessage<BStockLocationToEdit>>
    {
        /// <summary>
        /// Supplies the current company id, used both to load the list and to stamp new locations.
        /// </summary>
        private readonly Shared.Services.ERPAccountStore _accountStore;

        public override string Title => "Lieux de stockage";
        public override string Subtitle => "Administration des dépôts et zones de stockage";
        public override string IconKey => "Domain";
        public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry("Domain", true);

        protected override void EraseFilters()
        {
            // Clears the search term before the base resets the remaining filters.
            SearchTerm = string.Empty;
            base.EraseFilters();
        }

        public StockLocationListViewModel(IAppLogger<StockLocationListViewModel> logger, IDesktopUIService uiService, Shared.Services.IERPService service,
            ILocalConfigService<StockLocationListViewSettings> settingsService, ERPAccountStore accountStore)
            : base(logger, uiService, settingsService, service)
        {
            this.IsEraseFiltersVisible = true;
            _accountStore = accountStore;
            // Registers this instance for each IRecipient interface it implements, with weak
            // references, so Receive fires on EntityChangedMessage.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        protected override void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
            => base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Paging is set only when a page size was saved earlier; otherwise the base default
            // stays.
            if (CurrentSettings.PageSize != null) this.InitPaging(CurrentSettings.PageSize.Value);
            // Runs the first load once the base is initialised and paging is set.
            await SearchCommand.ExecuteAsync(null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(this.PageSize))
                CurrentSettings.PageSize = this.PageSize;
        }

        protected override async Task<BaseSearchResponse<DRADETO.ERP.Shared.Model.StockLocationToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            // With no current company, id 0 is sent to the service.
            int companyId = this._accountStore.CurrentCompany?.Id ?? 0;
            var result = await _service.StockLocation_GetListAsync(companyId);
            // Settings are saved on every search, before the result is checked, so a failed search
            // still persists them.
            SaveSettings();
            if (HandleApiResult(result) && result.Data != null)
            {
                // The total equals the number of items returned, e.g. 12 locations give a
                // TotalItemsCount of 12.
                return new DRADETO.ERP.Shared.Model.Service.StockLocationSearchResponse
                {
                    Items = result.Data.ToList(),
                    TotalItemsCount = result.Data.Count()
                };
            }
            // Null is returned when the call is not handled as a success or has no data.
            return null;
        }

        public override void OnSelectionChanged()
        {
            // Both commands' CanExecute depends on SelectedItem, so they must be re-queried
            // whenever the selection changes.
            this.EditCommand.NotifyCanExecuteChanged();
            this.DeleteSelectionCommand.NotifyCanExecuteChanged();
        }

        private bool CanAdd() => this._service != null;
        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // A new location belongs to the current company, or to id 0 when none is set.
            var toEdit = new BStockLocationToEdit { CompanyId = this._accountStore.CurrentCompany?.Id ?? 0 };
            var vm = ActivatorUtilities.CreateInstance<StockLocationEditViewModel>(App.CurrentApp.Services, toEdit);
            // A successful save sends the message that this view model receives itself, which
            // reloads the list.
            this.UI.OpenWindow<StockLocationEditView, object>(vm, onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockLocationToEdit>()));
        }

        private bool CanEdit() => this.SelectedItem != null;
        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (this.SelectedItem == null) return;
            // Only the Id of the selected row is passed to the edit view model.
            var toEdit = new BStockLocationToEdit { Id = this.SelectedItem.Id };
            var vm = ActivatorUtilities.CreateInstance<StockLocationEditViewModel>(App.CurrentApp.Services, toEdit);
            this.UI.OpenWindow<StockLocationEditView, object>(vm, onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BStockLocationToEdit>()));
        }

        private bool CanDeleteSelection() => this.SelectedItem != null;
        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            if (this.SelectedItem == null) return;
            var confirm = await UI.ConfirmAsync<ValidationDialogView>(
                $"Supprimer le lieu de stockage '{this.SelectedItem.Name}' ?",
                vm => { vm.IconValidationKey = "DeleteAlertOutline"; vm.LabelForValidation = "Supprimer !"; });
            // The dialog result is nullable, so both false and null cancel the deletion.
            if (confirm != true) return;

            this.IsBusy = true;
            var result = await this._service.StockLocation_DeleteAsync(this.SelectedItem!.Id.Value);
            this.IsBusy = false;
            if (result?.IsSuccess == true)
            {
                // A successful call can still report that nothing was deleted; the error is then
                // shown and the list is not reloaded.
                if (result.Data == DeleteResult.Deleted)
                {
                    NotifySuccess("Lieu de stockage supprimé.");
                    await this.SearchCommand.ExecuteAsync(null);
                }
                else
                    NotifyError("Impossible de supprimer : ce lieu est référencé par du stock ou des mouvements.");
            }
        }

        [SuppressMessage("Style", "IDE0060:Supprimer un paramètre inutilisé", Justification = "<En attente>")]
        public async void Receive(EntityChangedMessage<BStockLocationToEdit> message)
        {
            await this.SearchCommand.ExecuteAsync(null);
        }
    }
}
