/*
 * Lists the cadrans of one site and lets the user add, edit, duplicate, delete and reorder them
 * through the ERP service. Searches are filtered by SiteId and the active-only flag, and changing
 * either property reruns the search. Every action that changes data reruns the search when its
 * call returns or its edit window closes. All commands except Edit also require the current user
 * to hold the Sites_Edit right. OnSelectionChanged refreshes every command's availability.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CadransViewModel : ERPListViewModelBase<CadranToList, DesktopViewSettings>
    {
        /// <summary>
        /// Supplies the current user for permission checks; it may be null, which CanUserEditSite
        /// tolerates.
        /// </summary>
        private ERPAccountStore _accountStore;

        public CadransViewModel(IAppLogger logger, IDesktopUIService uIService, IERPService service, ERPAccountStore accountStore, ILocalConfigService<DesktopViewSettings> settingsService) : base(logger, uIService, settingsService, service)
        {
            Title = "Cadrans site";
            Subtitle = "Liste des cadrans du site";
            IconKey = "ClockOutline";

            _accountStore = accountStore;
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // The first search runs only after base initialization; while SiteId is unset it
            // yields no results.
            await SearchCommand.ExecuteAsync(null);
        }

        #region Properties

        /// <summary>
        /// True only when the store and its current user are both non-null and the user has
        /// Sites_Edit. With no logged-in user, add, delete, duplicate and move stay disabled.
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                if (_accountStore != null && _accountStore.CurrentUser != null)
                {
                    if (_accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion Properties

        #region Search

        /// <summary>
        /// Returns null both when no SiteId is set and when HandleApiResult rejects the API result,
        /// so an unset site never reaches the service.
        /// </summary>
        protected override async Task<Fenvanex.Framework.Net.Core.Model.Service.BaseSearchResponse<CadranToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            if (SiteId.HasValue)
            {
                // IsActive is set to true when the filter is true and to null when it is false or
                // null, so it is never false. The request never asks for inactive-only cadrans.
                CadranSearchRequest request = BuildBaseRequest<CadranSearchRequest>();
                // Filter on active only
                request.IsActive = FilterOnlyActiveItems.GetValueOrDefault() ? true : null;
                // pass parameter additional here
                request.SiteId = SiteId.Value;
                // call Api
                ApiResult<CadranSearchResponse> result = await _service.Cadrans_Search(request, cancelToken);
                if (HandleApiResult(result))
                {
                    return result.Data;
                }
            }

            return null;
        }

        #endregion Search

        #region Selection

        /// <summary>
        /// Each command's CanExecute reads SelectedItem or the user's rights, so the UI must be
        /// told to re-query them. AddCommand is included even though CanAdd ignores the selection.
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

        #endregion Selection

        #region DeleteSelection

        /// <summary>
        /// Starts at true, so the first search asks for active cadrans only.
        /// </summary>
        [ObservableProperty]
        private bool? filterOnlyActiveItems = true;
        /// <summary>
        /// Any new value, including null, triggers a new search.
        /// </summary>
        partial void OnFilterOnlyActiveItemsChanged(bool? value) => SearchCommand.Execute(null);

        [ObservableProperty]
        private int? siteId;
        /// <summary>
        /// Setting SiteId is what loads the list for a site.
        /// </summary>
        partial void OnSiteIdChanged(int? value) => SearchCommand.Execute(null);

        private bool CanDeleteSelection()
        {
            return SelectedItem != null && CanUserEditSite;
        }

        [RelayCommand(CanExecute = "CanDeleteSelection")]
        private async Task DeleteSelectionAsync()
        {
            var item = SelectedItem;
            if (item != null)
            {
                // Builds the confirmation text from the cadran's Numero.
                var question = "Êtes-vous sûr de vouloir supprimer le cadran N°'" + item.Numero + "' ?";
                bool isDeleting = await this.UI.ConfirmAsync<ValidationDialogView>(question,
                    vm =>
                    {
                        vm.IconValidationKey = "DeleteAlertOutline";
                        vm.LabelForValidation = "Supprimer !";
                    });

                // Nothing is sent to the service unless the user confirms the dialog.
                if (isDeleting)
                {
                    IsBusy = true;
                    var deleteResult = await _service.Cadran_DeleteAsync(item.Id.Value);
                    IsBusy = false;
                    if (HandleApiResult(deleteResult)) NotifyInfo("Suppression effectuée !");
                    // The list reloads whether or not the delete succeeded.
                    SearchCommand.Execute(null);
                }
            }
        }

        #endregion DeleteSelection

        #region Add

        private bool CanAdd()
        {
            return _service != null && CanUserEditSite;
        }

        [RelayCommand(CanExecute = "CanAdd")]
        private void Add()
        {
            // The new cadran goes to the end of the list. With orders 0, 1 and 4 it gets 5; with
            // an empty list it gets 0. It takes the current SiteId and starts active.
            BCadranToEdit itemToEdit = new BCadranToEdit()
            {
                Site_Id = SiteId,
                Ordre = CurrentItems.Any() ? CurrentItems.Max(o => o.Ordre) + 1 : 0,
                IsActive = true
            };

            // ActivatorUtilities resolves the constructor's services from the app container and
            // passes itemToEdit as the extra argument.
            var vm = ActivatorUtilities.CreateInstance<CadranEditViewModel>(App.CurrentApp.Services, itemToEdit);

            // Closing the window reloads the list so a saved cadran appears.
            UI.OpenWindow<CadranEditView, object>(vm, onClosed: () => EditCadranCloseAction(vm));
        }

        #endregion Add

        #region Edit

        /// <summary>
        /// Unlike the other commands, Edit needs only a selection and no edit right.
        /// </summary>
        private bool CanEdit()
        {
            return SelectedItem != null;
        }

        [RelayCommand(CanExecute = "CanEdit")]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // Only the Id is set; loading the rest is left to CadranEditViewModel.
                BCadranToEdit itemToEdit = new BCadranToEdit()
                {
                    Id = SelectedItem.Id
                };
                var vm = ActivatorUtilities.CreateInstance<CadranEditViewModel>(App.CurrentApp.Services, itemToEdit);
                UI.OpenWindow<CadranEditView, object>(vm, onClosed: () => EditCadranCloseAction(vm));
            }
        }

        private void EditCadranCloseAction(CadranEditViewModel vm)
        {
            SearchCommand.Execute(null);
        }

        #endregion Edit

        #region Duplicate

        private bool CanDuplicate()
        {
            return SelectedItem != null && CanUserEditSite;
        }

        [RelayCommand(CanExecute = "CanDuplicate")]
        private void Duplicate()
        {
            if (SelectedItem != null)
            {
                BCadranToEdit itemToEdit = new BCadranToEdit()
                {
                    Id = SelectedItem.Id
                };
                // Same as Edit, except that an extra true argument is passed to the
                // CadranEditViewModel constructor.
                var vm = ActivatorUtilities.CreateInstance<CadranEditViewModel>(App.CurrentApp.Services, itemToEdit, true);

                UI.OpenWindow<CadranEditView, object>(vm, onClosed: () => DuplicateClosedAction(vm));
            }
        }

        /// <summary>
        /// Reloads the list on close, exactly as EditCadranCloseAction does.
        /// </summary>
        private void DuplicateClosedAction(CadranEditViewModel vm)
        {
            SearchCommand.Execute(null);
        }

        #endregion Duplicate

        #region MoveUp

        private bool CanMoveUp()
        {
            return SelectedItem != null && CanUserEditSite;
        }

        [RelayCommand(CanExecute = "CanMoveUp")]
        private async Task MoveUp()
        {
            if (SelectedItem != null)
            {
                // The search reruns once the move call returns, so the new order shows.
                await _service.Cadran_MoveAsync(SelectedItem.Id.Value, MoveDirection.Up);
                SearchCommand.Execute(null);
            }
        }

        #endregion MoveUp

        #region MoveDown

        private bool CanMoveDown()
        {
            return SelectedItem != null && CanUserEditSite;
        }

        [RelayCommand(CanExecute = "CanMoveDown")]
        private async Task MoveDown()
        {
            if (SelectedItem != null)
            {
                // Mirrors MoveUp with MoveDirection.Down, followed by the same reload.
                await _service.Cadran_MoveAsync(SelectedItem.Id.Value, MoveDirection.Down);
                SearchCommand.Execute(null);
            }
        }

        #endregion MoveDown
    }
}
