/*
 * Shows the list of lightning conductors for one site and lets the user delete, add, edit,
 * duplicate and reorder them. Searching goes through SearchCoreAsync and is skipped while SiteId
 * is empty. The search runs on startup, whenever SiteId or the active-only filter changes, after
 * each delete or move, and when an add, edit or duplicate window closes. All actions except Edit
 * also need the current user to hold the site-edit right. Each selection change re-checks whether
 * every command can run.
 */
using System.Diagnostics.CodeAnalysis;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ParatonnerresViewModel : ERPListViewModelBase<ParatonnerreToList, DesktopViewSettings>
    {
        /// <summary>
        /// Read only by CanUserEditSite, which also handles it being null.
        /// </summary>
        private ERPAccountStore _accountStore;

        /// <summary>
        /// Until this has a value, searches return null without calling the service.
        /// </summary>
        [ObservableProperty]
        private int? siteId;

        /// <summary>
        /// Starts as true, so only active items are shown at first.
        /// </summary>
        [ObservableProperty]
        private bool? filterOnlyActiveItems = true;

        public ParatonnerresViewModel(IAppLogger logger,
                                    IDesktopUIService uIService,
                                    IERPService service,
                                    ERPAccountStore accountStore,
                                    Fenvanex.Framework.Net.UI.WPF.Configuration.ILocalConfigService<DesktopViewSettings> settingsService)
            : base(logger, uIService, settingsService, service)
        {
            Title = "Paratonnerres site";
            Subtitle = "Liste des paratonnerres du site";
            IconKey = "LightningBolt";
            _accountStore = accountStore;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // If SiteId is not set yet, this first search returns null without calling the
            // service.
            await SearchCommand.ExecuteAsync(null);
        }
        /// <summary>
        /// True only when a current user exists and has the Sites_Edit right. Every command except
        /// Edit checks this.
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                if (_accountStore is not null && _accountStore.CurrentUser is not null
                        && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                {
                    return true;
                }
                return false;
            }
        }

        protected override async Task<BaseSearchResponse<ParatonnerreToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            // Chercher seulement si l'id du site est renseignée
            if (SiteId.HasValue)
            {
                var searchRequest = BuildBaseRequest<ParatonnerreSearchRequest>();
                // Only true narrows the search. For example, true sends true, while false and null
                // both send null, so the request does not filter on IsActive.
                searchRequest.IsActive = FilterOnlyActiveItems.HasValue && FilterOnlyActiveItems.Value ? true : null;
                
                searchRequest.SiteId = SiteId;

                var apiResult = await _service.Paratonnerres_Search(searchRequest, cancelToken);
                // When HandleApiResult rejects the result, execution continues to the final null
                // return.
                if (HandleApiResult(apiResult))
                {
                    return apiResult.Data;
                }
            }
            return null;
        }

        /// <summary>
        /// The commands' CanExecute checks read SelectedItem, so the buttons stay stale unless each
        /// command is notified here.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            AddCommand.NotifyCanExecuteChanged();
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
            DuplicateCommand.NotifyCanExecuteChanged();
            MoveUpCommand.NotifyCanExecuteChanged();
            MoveDownCommand.NotifyCanExecuteChanged();
        }

        #region Delete
        private bool CanDeleteSelection() => SelectedItem is not null && CanUserEditSite;

        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // The item is captured before the confirmation dialog, so a selection change while the
            // dialog is open does not change which item is deleted.
            var item = SelectedItem;
            if (item is not null)
            {
                var q = "Êtes-vous sûr de vouloir supprimer le paratonnerre N°'" + item.Numero + "' ?";

                if (await UI.ConfirmAsync<ValidationDialogView>(q, (vm) =>
                {
                    vm.IconValidationKey = "DeleteAlertOutline";
                    vm.LabelForValidation = "Supprimer !";
                }))
                {
                    IsBusy = true;

                    var deleteResult = await _service.Paratonnerre_DeleteAsync(item.Id.Value);

                    // IsBusy is cleared before the result is handled, so any error shown by
                    // HandleApiResult appears after the busy state ends.
                    IsBusy = false;

                    if (HandleApiResult(deleteResult)) NotifyInfo("Suppression effectuée !");

                    // Runs whether or not the delete succeeded, so the list always reflects the
                    // server state.
                    SearchCommand.Execute(null);
                }
            }
        }
        #endregion

        #region Add
        /// <summary>
        /// Does not depend on the selection. It checks that the service and the edit right are both
        /// available.
        /// </summary>
        private bool CanAdd() => _service is not null && CanUserEditSite;

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // The new record is tied to the current site and starts out active.
            var requestForAdd = new BParatonnerreToEdit()
            {
                Site_Id = SiteId,
                IsActive = true,
            };

            // ActivatorUtilities fills the other constructor parameters from the app's service
            // provider and passes requestForAdd directly.
            var vm = ActivatorUtilities.CreateInstance<ParatonnerreEditViewModel>(App.CurrentApp.Services, requestForAdd);

            UI.OpenWindow<ParatonnerreEditView, object>(vm, onClosed: () => EditParatonnerreCloseAction(vm));
        }
        #endregion

        #region Edit

        /// <summary>
        /// Needs only a selection, so users without the edit right can still open an item.
        /// </summary>
        private bool CanEdit() => SelectedItem is not null;

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (SelectedItem is not null)
            {
                // Only the Id of the selected item is passed to the edit view model.
                var requestForAdd = new BParatonnerreToEdit()
                {
                    Id = SelectedItem.Id,
                };

                var vm = ActivatorUtilities.CreateInstance<ParatonnerreEditViewModel>(App.CurrentApp.Services, requestForAdd);

                UI.OpenWindow<ParatonnerreEditView, object>(vm, onClosed: () => EditParatonnerreCloseAction(vm));
            }
        }

        /// <summary>
        /// The view model is not inspected, so the list reloads each time the window closes,
        /// whether or not anything was saved.
        /// </summary>
        private void EditParatonnerreCloseAction(ParatonnerreEditViewModel vm)
        {
            SearchCommand.Execute(null);
        }

        #endregion

        #region Duplicate
        private bool CanDuplicate() => SelectedItem is not null && CanUserEditSite;

        [RelayCommand(CanExecute = nameof(CanDuplicate))]
        private void Duplicate()
        {
            // On va en modification avec l'id renseigné

            if (SelectedItem is not null)
            {
                var requestForAdd = new BParatonnerreToEdit()
                {
                    Id = SelectedItem.Id,
                };

                // The only difference from Edit is the extra true argument passed to the edit view
                // model's constructor.
                var vm = ActivatorUtilities.CreateInstance<ParatonnerreEditViewModel>(App.CurrentApp.Services, requestForAdd, true);

                UI.OpenWindow<ParatonnerreEditView, object>(vm, onClosed: () => DuplicateClosedAction(vm));
            }
        }
        /// <summary>
        /// Like EditParatonnerreCloseAction, this reloads the list each time the window closes.
        /// </summary>
        private void DuplicateClosedAction(ParatonnerreEditViewModel vm)
        {
            SearchCommand.Execute(null);
        }
        #endregion

        #region Move
        private bool CanMoveUp() => SelectedItem is not null && CanUserEditSite;

        [RelayCommand(CanExecute = nameof(CanMoveUp))]
        private async Task MoveUp()
        {
            if (SelectedItem is not null)
            {
                // After the move, the search runs again so the list shows the new order.
                await _service.Paratonnerre_MoveAsync(SelectedItem.Id.Value, MoveDirection.Up);

                SearchCommand.Execute(null);
            }
        }

        private bool CanMoveDown() => SelectedItem is not null && CanUserEditSite;

        [RelayCommand(CanExecute = nameof(CanMoveDown))]
        private async Task MoveDown()
        {
            if (SelectedItem is not null)
            {
                await _service.Paratonnerre_MoveAsync(SelectedItem.Id.Value, MoveDirection.Down);

                SearchCommand.Execute(null);
            }
        }

        #endregion


        /// <summary>
        /// Valeur changée : on relance la recherche
        /// </summary>
        [ExcludeFromCodeCoverage]
        partial void OnFilterOnlyActiveItemsChanged(bool? value)
        {
            SearchCommand.Execute(null);
        }

        /// <summary>
        /// Valeur changée : on relance la recherche
        /// </summary>
        [ExcludeFromCodeCoverage]
        partial void OnSiteIdChanged(int? value)
        {
            // When SiteId is set back to null, this search returns null without calling the
            // service.
            SearchCommand.Execute(null);
        }


    }
}
