/*
 * Lists application users, with an active-only filter and commands to delete, add and edit a user.
 * Each search builds an ErpUsersSearchRequest from the base request plus the filter and returns
 * the service response to the base list logic. Add and Edit open UserEditView on a
 * UserEditViewModel built through dependency injection, and on success broadcast an
 * EntityChangedMessage; Receive answers such a message by searching again. Delete asks for
 * confirmation, calls the service, reports the outcome and then refreshes the list after any
 * confirmed delete.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Controls;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using Microsoft.Extensions.DependencyInjection;
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class UsersViewModel : ERPListViewModelBase<AppUserToList, DesktopViewSettings>,
        IRecipient<EntityChangedMessage<BERPUserToEdit>>
    {
        /// <summary>
        /// Starts as true, so the first search run by InitializeAsync shows active users only.
        /// </summary>
        [ObservableProperty]
        private bool? filterOnlyActiveItems = true;

        /// <summary>
        /// Generated change hook: each new value reruns the search through Execute, which starts
        /// the command without waiting for it.
        /// </summary>
        partial void OnFilterOnlyActiveItemsChanged(bool? value)
        {
            SearchCommand.Execute(null);
        }

        public UsersViewModel(IAppLogger logger, IDesktopUIService uIService, IERPService service, ILocalConfigService<DesktopViewSettings> settingsService)
            : base(logger, uIService, settingsService, service)
        {
            Title = "Utilisateurs";
            Subtitle = "Liste des utilisateurs";
            IconKey = "AccountOutline";
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Awaited here, unlike the other triggers, so initialisation finishes only after the
            // first search has run.
            await ((IAsyncRelayCommand)SearchCommand).ExecuteAsync(null);
        }

        protected override async Task<BaseSearchResponse<AppUserToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var request = BuildBaseRequest<ErpUsersSearchRequest>();
            // Only true narrows the request: false and null both leave IsActive null, so the
            // request sets no active constraint.
            request.IsActive = FilterOnlyActiveItems == true ? true : null;
            var result = await _service.ErpUsers_Search(request, cancelToken);

            // When the result is rejected, the method returns null instead of a partial response.
            if (HandleApiResult(result))
            {
                // On retourne la UserSearchResponse
                return result.Data;
            }
            return null;
        }

        /// <summary>
        /// Re-evaluates the commands' CanExecute after the base handling. Edit and DeleteSelection
        /// depend on SelectedItem, so without this their buttons would keep the state from the
        /// previous selection.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            ((IRelayCommand)AddCommand).NotifyCanExecuteChanged();
            ((IRelayCommand)EditCommand).NotifyCanExecuteChanged();
            ((IRelayCommand)DeleteSelectionCommand).NotifyCanExecuteChanged();
        }

        #region DeleteSelection

        private bool CanDeleteSelection()
        {
            return SelectedItem != null;
        }

        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // The selection is copied to a local first, so the user named in the question is the
            // one deleted even if the selection changes while the dialog or the call is awaited.
            var item = this.SelectedItem;
            if (item != null)
            {
                var question = "Êtes-vous sûr de vouloir supprimer l'utilisateur '" + item.LastName + "' ?";
                // The dialog is given a delete icon and button label through configure; a false
                // answer ends the command with no service call.
                bool result = await this.UI.ConfirmAsync<ValidationDialogView>(
                    question,
                    configure: vm =>
                    {
                        vm.IconValidationKey = "DeleteAlertOutline";
                        vm.LabelForValidation = "Supprimer !";
                    });

                if (result)
                {
                    IsBusy = true;
                    var deleteResult = await _service.User_Delete(item.Id);
                    IsBusy = false;
                    // A 200 can still carry Failed or NotFound (repository User_Delete).
                    if (HandleApiResult(deleteResult))
                    {
                        // Example: Deleted or Deactivated shows the success notice, and any other
                        // value shows the failure notice; a rejected result gets no notice from
                        // this method.
                        if (deleteResult.Data is DeleteResult.Deleted or DeleteResult.Deactivated)
                            NotifyInfo("Suppression effectuée !");
                        else
                            NotifyError("La suppression a échoué.");
                    }
                    // The list is searched again so the deleted (or deactivated) user follows the filter.
                    await SearchCommand.ExecuteAsync(null);
                }
            }
        }
        #endregion

        #region Add

        private bool CanAdd()
        {
            return _service != null;
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // The placeholder first name and IsActive true are the starting values shown in the
            // edit window.
            BERPUserToEdit newUser = new BERPUserToEdit()
            {
                FirstName = "<Nouvel utilisateur>",
                IsActive = true
            };

            // ActivatorUtilities resolves the constructor's other parameters from the application
            // services and supplies the user object explicitly.
            var vm = ActivatorUtilities.CreateInstance<UserEditViewModel>(App.CurrentApp.Services, newUser);
            UI.OpenWindow<UserEditView, object>(
                viewModel: vm,
                onSuccess: () =>
                {
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BERPUserToEdit>());
                });
        }
        #endregion

        #region Edit

        private bool CanEdit()
        {
            return SelectedItem != null;
        }

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            if (this.SelectedItem != null)
            {
                // Only the Id is copied from the list row; every other field of the object handed
                // to the edit view model keeps its default.
                BERPUserToEdit itemToEdit = new BERPUserToEdit()
                {
                    Id = this.SelectedItem.Id,
                };

                var vm = ActivatorUtilities.CreateInstance<UserEditViewModel>(App.CurrentApp.Services, itemToEdit);
                UI.OpenWindow<UserEditView, object>(
                    viewModel: vm,
                    onSuccess: () =>
                    {
                        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BERPUserToEdit>());
                    });
            }
        }
        #endregion

        #region Reception d'un MESSAGE
        public void Receive(EntityChangedMessage<BERPUserToEdit> message)
        {
            // Any non-null message starts a fire-and-forget search; the message content is not
            // read.
            if (message != null)
            {
                SearchCommand.Execute(null);
            }
        }
        #endregion
    }
}
