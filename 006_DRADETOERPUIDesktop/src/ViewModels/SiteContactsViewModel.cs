using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Constants;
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
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	/// <summary>
	/// Viewmodel permettant de lister les contacts d'un site
	/// </summary>
	internal partial class SiteContactsViewModel : ERPListViewModelBase<SiteContactToList, DesktopViewSettings>
	{
		public SiteContactsViewModel(
			IAppLogger logger,
			IDesktopUIService uIService,
			IERPService service,
			ERPAccountStore accountStore,
			ILocalConfigService<DesktopViewSettings> settingsService) : base(logger, uIService, settingsService, service)
		{
			Title = "Contacts site";
			Subtitle = "Liste des contacts du site";
			IconKey = "AccountGroup";
			_accountStore = accountStore;
		}

		private ERPAccountStore _accountStore;

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();

			//Lance immédiatement la recherche
			await this.SearchCommand.ExecuteAsync(null);
		}

		private bool CanUserEditSite
		{
			get
			{
				// Every edit, add, delete and default command depends on this permission; with no
				// signed-in user all of them stay disabled.
				return (_accountStore != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit));
			}
		}

		protected override async Task<BaseSearchResponse<SiteContactToList>?> SearchCoreAsync(CancellationToken cancelToken)
		{
			//Construit la base
			var request = BuildBaseRequest<SiteContactSearchRequest>();
			// False and null both send no filter, so unticking the box lists inactive and active
			// contacts together.
			request.IsActive = this.FilterOnlyActiveItems == true ? true : null;
			request.SiteId = this.SiteId;

			//Appel du service
			var result = await _service.SiteContacts_Search(request,cancelToken);

			//Retourne les résultats
			if (this.HandleApiResult(result))
			{
				return result.Data;
			}

			return null;
		}

		#region Commandes
		[ObservableProperty]
		private int? siteId;

		[ObservableProperty]
		private bool? filterOnlyActiveItems = true;

		/// <summary>
		/// Changing the site or the filter reruns the search straight away without awaiting it, so
		/// a search may start while another is still running.
		/// </summary>
		partial void OnSiteIdChanged(int? value)
		{
			this.SearchCommand.Execute(null);
		}

		partial void OnFilterOnlyActiveItemsChanged(bool? value)
		{
			this.SearchCommand.Execute(null);
		}

		/// <summary>
		/// Méthode déclenchée à la suite d'un changement d'état de la sélection
		/// </summary>
		public override void OnSelectionChanged()
		{
			// The commands depend on the selection, so their enabled state must be re-evaluated
			// here or buttons stay stale after the selection changes.
			base.OnSelectionChanged();
			AddCommand.NotifyCanExecuteChanged();
			EditCommand.NotifyCanExecuteChanged();
			DeleteSelectionCommand.NotifyCanExecuteChanged();
			SetDefaultCommand.NotifyCanExecuteChanged();
		}

		/// <summary>
		/// Indique si la commande de suppression est disponible
		/// </summary>
		private bool CanDeleteSelection() => SelectedItem != null && CanUserEditSite;

		/// <summary>
		/// Commande de suppression
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanDeleteSelection))]
		private async Task DeleteSelectionAsync()
		{
			var user = this.SelectedItem;
			if (user?.Site_Id != null && user.Contact?.Id != null)
			{
				var messageToDisplay = "Êtes-vous sûr de vouloir retirer le contact '" + user.Contact.Nom + "' du site ?";
				var validationConfirmationResponse = await UI.ConfirmAsync<ValidationDialogView>(messageToDisplay, (vm) =>
				{
					vm.IconValidationKey = "DeleteAlertOutline";
					vm.LabelForValidation = "Supprimer !";
				});
				// Only an explicit true from the dialog deletes; cancel or closing without an
				// answer leaves the contact in place.
				if (validationConfirmationResponse == true)
				{
					//Montre l'indicateur d'occupation
					IsBusy = true;
					// Only the link is removed, not the contact: it is deactivated through its own
					// edit route, then the list is searched again.
					var current = await _service.SiteContact_GetForEditAsync(user.Site_Id.Value, user.Contact.Id.Value);
					if (HandleApiResult(current) && current.Data is not null)
					{
						current.Data.IsActive = false;
						if (HandleApiResult(await _service.SiteContact_EditAsync(current.Data)))
							NotifyInfo("Suppression effectuée !");
					}
					IsBusy = false;
					await SearchCommand.ExecuteAsync(null);
				}
			}
		}

		/// <summary>
		/// Retourne vrai si la commande ajouter est disponible, faux autrement
		/// </summary>
		private bool CanAdd() => _service != null && CanUserEditSite;

		/// <summary>
		/// Méthode déclenche l'action d'ajout
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanAdd))]
		private void Add()
		{

            // A new contact starts active and bound to the current site; the edit window receives
            // no contact Id, so it treats it as a creation.
            BSiteContactToEdit itemToEdit = new BSiteContactToEdit()
            {
                Site_Id = this.SiteId,
                Contact = new BContactToEdit(),
                IsActive = true
            };

            // Built through the service container so the edit form gets its logger, services and
            // account store, with the item passed as the extra constructor argument.
            var vm = ActivatorUtilities.CreateInstance<SiteContactEditViewModel>(App.CurrentApp.Services, itemToEdit);
			UI.OpenWindow<SiteContactEditView, object?>(windowInstance: null, viewModel: vm, onClosed: () => { EditSiteContactClosedAction(vm); });
		}

		/// <summary>
		/// Retourne vrai si la commande Edit est disponible, faux autrement
		/// </summary>
		private bool CanEdit() => SelectedItem != null && CanUserEditSite;

		/// <summary>
		/// Méthode déclenche l'action d'édition
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanEdit))]
		private void Edit()
		{
			if (SelectedItem != null)
			{
                // Only the site and contact Ids are passed; the edit form reloads the full contact
                // from the service using them.
                BSiteContactToEdit itemToEdit = new BSiteContactToEdit()
                {
                    Site_Id = SelectedItem.Site_Id,
                    Contact = new BContactToEdit()
                    {
                        Id = SelectedItem.Contact?.Id
                    }
                };
                var vm = ActivatorUtilities.CreateInstance<SiteContactEditViewModel>(App.CurrentApp.Services, itemToEdit);
				UI.OpenWindow<SiteContactEditView, object?>(windowInstance: null, viewModel: vm, onClosed: () => { EditSiteContactClosedAction(vm); });
			}
		}

		/// <summary>
		/// Méthode déclenchée suite à l'édition du contact
		/// </summary>
		private void EditSiteContactClosedAction(SiteContactEditViewModel vm)
		{
			//Check résultat
			if (vm.Result != null)
			{
				// The list refreshes only when the form reports a result, so closing without
				// saving triggers no new search.
				this.SearchCommand.Execute(null);
			}
		}

		/// <summary>
		/// Indique si la commande de définition du contact par défaut est disponible
		/// </summary>
		private bool CanSetDefault() => SelectedItem != null && CanUserEditSite;

		/// <summary>
		/// Commande de définition du contact par défaut
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanSetDefault))]
		private async Task SetDefault()
		{
			if(SelectedItem != null && SelectedItem.Site_Id.HasValue && SelectedItem.Contact != null)
			{
				// The site and contact must both be known before the default can be set; the list
				// is then searched again so the new default shows.
				await _service.SiteContact_SetParDefautAsync(SelectedItem.Site_Id.Value, SelectedItem.Contact.Id.Value);
				SearchCommand.Execute(null);
			}
		}

		#endregion
	}
}
