using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ClientContactsViewModel
        : ERPListViewModelBase<ClientContactToList, DesktopViewSettings>
    {
        /// <summary>
        /// Kept here because the base class does not receive it; it drives every edit permission
        /// check.
        /// </summary>
        private readonly ERPAccountStore _accountStore;

        #region Propriétés

        /// <summary>
        /// Id du client auquel sont rattachés les contacts.
        /// </summary>
        [ObservableProperty]
        private int? clientId;

        /// <summary>
        /// Starts true so the first search shows only active contacts.
        /// </summary>
        [ObservableProperty] private bool? filterOnlyActiveItems = true;

        #endregion

        #region Constructeur

        public ClientContactsViewModel(
            IAppLogger logger,
            IDesktopUIService uIService,
            IERPService service,
            ERPAccountStore accountStore,
            ILocalConfigService<DesktopViewSettings> settingsService
            ) : base(logger, uIService, settingsService, service)
        {
            // Titre et icône de la page
            Title = "Contacts client";
            Subtitle = "Liste des contacts du client";
            IconKey = "AccountGroup";

            _accountStore = accountStore;
        }

        #endregion

        #region Methods

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // The first search runs once the base initialisation has finished.
            await SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Détermine si le user actuel a la permission de modifier la liste des contacts clients
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                // A missing store or user denies editing instead of throwing, so commands are
                // simply disabled.
                if (_accountStore != null
                    && _accountStore.CurrentUser != null
                    && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Allows derived classes to implement their own object seach retrieval
        /// by overriding this method instead of directly handling Refresh logic. 
        /// </summary>
        protected override async Task<BaseSearchResponse<ClientContactToList>> SearchCoreAsync(CancellationToken cancelToken)
        {

            var request = BuildBaseRequest<ClientContactSearchRequest>();
            // Unchecked or null sends a null IsActive, meaning no filter on state, not "inactive
            // only".
            request.IsActive = FilterOnlyActiveItems != null && FilterOnlyActiveItems.Value ? true : null;

            // A null ClientId is sent as is; the request then carries no client filter.
            request.ClientId = ClientId;

            var result = await _service.ClientContacts_Search(
                request,
                cancelToken);

            if (HandleApiResult(result))
            {
                return result.Data;
            }

            // Null on a rejected call, after HandleApiResult has handled the error.
            return null;
        }

        /// <summary>
        /// Handles the SelectionChanged event to notify that commands can now be executed, 
        /// so they must evaluate the conditions in their CanExecute method.
        /// </summary>
        public override void OnSelectionChanged()
        {
            // The base handling runs first so SelectedItem is up to date before the commands
            // re-evaluate CanExecute.
            base.OnSelectionChanged();

            // Commande Ajouter
            AddCommand.NotifyCanExecuteChanged();
            // Commande Editer
            EditCommand.NotifyCanExecuteChanged();
            // Commande Supprimer
            DeleteSelectionCommand.NotifyCanExecuteChanged();
            // Commande DéfinirParDéfaut
            SetDefaultCommand.NotifyCanExecuteChanged();
        }

        #endregion

        #region Search properties changed methods

        partial void OnFilterOnlyActiveItemsChanged(bool? value)
        {
            // Each filter change starts a new search without awaiting it; Execute returns before
            // the search ends.
            SearchCommand.Execute(null);
        }

        partial void OnClientIdChanged(int? value)
        {
            // Setting ClientId from the hosting page is what loads that client's contacts.
            SearchCommand.Execute(null);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Déterminer s'il est possibe de supprimer un contact de la liste. 
        /// </summary>
        private bool CanDeleteSelection()
        {
            return SelectedItem != null
                && CanUserEditSite;
        }
        /// <summary>
        /// Supprimer un contact de la liste (Pas la fiche contact de la table CONTACT, juste son lien avec le client) :
        /// le lien est désactivé par sa route d'édition, puis la liste est relue.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            var link = SelectedItem;
            if (link?.Client_Id is null || link.Contact?.Id is null
                || await UI.ConfirmAsync<ValidationDialogView>("Êtes-vous sûr de vouloir retirer le contact '" + link.Contact.Nom + "' du client ?") != true)
                return;
            IsBusy = true;
            var current = await _service.ClientContact_GetForEditAsync(link.Client_Id.Value, link.Contact.Id.Value);
            if (HandleApiResult(current) && current.Data is not null)
            {
                current.Data.IsActive = false;
                if (HandleApiResult(await _service.ClientContact_EditAsync(current.Data)))
                    NotifyInfo("Suppression effectuée !");
            }
            IsBusy = false;
            await SearchCommand.ExecuteAsync(null);
        }
        #endregion
        #region Commandes
        #region Add

        /// <summary>
        /// Déterminer s'il est possibe de créer un nouveau contact.
        /// </summary>
        private bool CanAdd()
        {
            // Add needs no selection, only the service and the permission; it is still re-notified
            // on selection change along with the others.
            return _service != null
                && CanUserEditSite;
        }
        /// <summary>
        /// Ajouter un nouveau contact à la liste des contacts d'un client.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // Ouverture d'une vue pour saisie des informations du nouveau contact de réseau
            var newItemToEdit = new BClientContactToEdit
            {
                Client_Id = ClientId,
                Contact = new BContactToEdit(),
                IsActive = true,
            };

            // Création du ViewModel passé à la fenêtre en dialogue.
            var clientContactEditViewModel = ActivatorUtilities.CreateInstance<ClientContactEditViewModel>(App.CurrentApp.Services, newItemToEdit);

            // Ouverture de la fenêtre de modification du contact client
            UI.OpenWindow<ClientContactEditView, object>(
                clientContactEditViewModel,
                null,
                false,
                () => EditClientContactClosedAction(clientContactEditViewModel),
                null
            );
        }
        #endregion

        #region Edit

        /// <summary>
        /// Déterminer s'il est possibe de modifier les informations d'un contact client
        /// </summary>
        private bool CanEdit()
        {
            return SelectedItem != null
                && CanUserEditSite;
        }

        /// <summary>
        /// Ouvrir la page de modification d'informations du lien contact client si une entité est sélectionnée
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            // Only the two keys are passed on; the edit form reloads the full link from the
            // service.
            ClientContactEditViewModel viewModel;

            if (SelectedItem != null)
            {
                // A selected row without a contact gives a null contact Id, and the form then
                // opens as a new contact.
                var newItemToEdit = new BClientContactToEdit { 
                    Client_Id = SelectedItem.Client_Id,
                    Contact = new BContactToEdit() { 
                        Id = SelectedItem.Contact?.Id
                    }
                };
                viewModel = ActivatorUtilities.CreateInstance<ClientContactEditViewModel>(App.CurrentApp.Services, newItemToEdit);

                UI.OpenWindow<ClientContactEditView, object>(
                    viewModel,
                    null,
                    false,
                    () => EditClientContactClosedAction(viewModel),
                    null
                );

            }
        }

        /// <summary>
        /// Action réalisée à la fermeture de la fenêtre d'ajout d'un contact client.
        /// </summary>
        /// <param name="vm">Le viewmodel de la fenêtre d'ajout</param>
        private void EditClientContactClosedAction(ClientContactEditViewModel vm)
        {
            // A null Result means cancelled or failed save, so the list is left as it is.
            if (vm.Result != null)
            {
                // Si le contact a été ajouté/modifié, on rafraîchit la liste des contacts du client.
                SearchCommand.Execute(null);
            }
        }

        #endregion

        #region SetDefault

        /// <summary>
        /// Déterminer s'il est possibe de définir ce contact comme étant celui par défaut pour le client.
        /// </summary>
        private bool CanSetDefault()
        {
            return SelectedItem != null
                && CanUserEditSite;
        }

        /// <summary>
        /// Définir ce contact comme étant celui par défaut pour le client
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSetDefault))]
        private async Task SetDefault()
        {
            if (SelectedItem != null)
            {
                // Rows without a client Id or contact are ignored, with no call and no refresh.
                if (SelectedItem.Client_Id.HasValue && SelectedItem.Contact != null)
                {
                    // The returned result is not inspected; the list is refreshed whether or not
                    // the change succeeded.
                    await _service.ClientContact_SetParDefautAsync(SelectedItem.Client_Id.Value, SelectedItem.Contact.Id.Value);

                    SearchCommand.Execute(null);
                }
            }
        }
        #endregion

        #endregion
    }
}
