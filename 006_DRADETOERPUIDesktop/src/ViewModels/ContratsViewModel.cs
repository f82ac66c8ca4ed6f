/*
 * Drives the contract list for one site. A search runs only once SiteId is set, and it runs again
 * whenever the site or the active-only filter changes. Add and delete require the Sites_Edit
 * permission, while edit only needs a selected row. Add and edit open a ContratEditViewModel built
 * from the application's service provider, and the list is searched again when that window closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Model.Enums.Enums;
using static DRADETO.ERP.Shared.Enums;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	internal partial class ContratsViewModel : ERPListViewModelBase<ContratToList, DesktopViewSettings>
	{
		#region Private Fields

		private ERPAccountStore _accountStore;
		#endregion

		#region Public Properties

		[ObservableProperty]
		private bool? filterOnlyActiveItems = true;

		[ObservableProperty]
		private int? siteId = null;

		/// <summary>
		/// Execute is not awaited here, so a change to the filter or the site starts the search and
		/// returns before the results arrive.
		/// </summary>
		partial void OnFilterOnlyActiveItemsChanged(bool? value)
		{
			SearchCommand.Execute(null);
		}

		partial void OnSiteIdChanged(int? value)
		{
			SearchCommand.Execute(null);
		}

		#endregion

		public ContratsViewModel(IAppLogger logger, IDesktopUIService uIService, IERPService service, ERPAccountStore accountStore, ILocalConfigService<DesktopViewSettings> settingsService)
			: base(logger, uIService, settingsService, service)
		{
			Title = "Contrats site";
			Subtitle = "Liste des contrats du site";
			IconKey = "BriefcaseCheckOutline";
			_accountStore = accountStore;
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			// At start-up SiteId is usually still null, so SearchCoreAsync returns null and the
			// list stays as it is until a site is assigned.
			await SearchCommand.ExecuteAsync(null);
		}

		private bool CanUserEditSite
		{
			get
			{
				if (_accountStore != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
					return true;
				else
					return false;
			}
		}

		protected override async Task<BaseSearchResponse<ContratToList>> SearchCoreAsync(CancellationToken cancelToken)
		{
			if (SiteId != null)
			{
				// Construction de la requête de recherche (les valeurs null seront ignorées lors de la recherche)
				var request = BuildBaseRequest<ContratSearchRequest>();
				// True sends IsActive = true, while false or null send null, so unchecking the
				// filter shows active and inactive contracts together rather than only inactive
				// ones.
				request.IsActive = FilterOnlyActiveItems == true ? true : (bool?)null;
				request.SiteId = SiteId;

				var result = await _service.Contrats_Search(request, cancelToken);
				if (HandleApiResult(result))
					return result.Data;
			}

			return null;    // Ne pas renvoyer une liste vide (car on nettoierait la liste précédente)
		}


		public override void OnSelectionChanged()
		{
			base.OnSelectionChanged();
			AddCommand.NotifyCanExecuteChanged();
			EditCommand.NotifyCanExecuteChanged();
			DeleteSelectionCommand.NotifyCanExecuteChanged();
		}

		#region Suppression

		private bool CanDeleteSelection()
		{
			return base.SelectedItem != null && CanUserEditSite; // Si l'utilisateur peut éditer les sites, il a le droit de supprimer
		}

		[RelayCommand(CanExecute = nameof(CanDeleteSelection))]
		private async Task DeleteSelectionAsync()
		{
			if (base.SelectedItem != null)
			{
				// Demande de confirmation à l'utilisateur
				string message = $"Êtes-vous sûr de vouloir supprimer le contrat du type '{base.SelectedItem.TypeContrat?.Nom}' ?";
				// The callback sets the dialog's icon and button label before it is shown, and the
				// delete only runs if the user confirms.
				if (await UI.ConfirmAsync<ValidationDialogView>(message, (vm) =>
				{
					vm.IconValidationKey = "DeleteAlertOutline";
					vm.LabelForValidation = "Supprimer !";
				}))
				{
					IsBusy = true;
					await _service.Contrat_DeleteAsync(base.SelectedItem.Id.Value);
					IsBusy = false;
					NotifyInfo("Suppression effectuée !");
					SearchCommand.Execute(null);
				}
			}
		}
		#endregion

		#region Gestion Add

		private bool CanAdd()
		{
			return _service != null && CanUserEditSite;
		}

		[RelayCommand(CanExecute = nameof(CanAdd))]
		private void Add()
		{
			// Id is left null, so ContratEditViewModel shows the new-contract title and loads
			// nothing from the server. The contract is tied to the current site and starts as
			// active.
			var item = new BContratToEdit
			{
				SiteId = SiteId,
				IsActive = true
			};

			// ActivatorUtilities resolves the logger, services, account store and FilesViewModel
			// from the container, and passes item as the BContratToEdit constructor argument.
			var vm = ActivatorUtilities.CreateInstance<ContratEditViewModel>(App.CurrentApp.Services, item);
			UI.OpenWindow<ContratEditView, object>(vm, onClosed: () => EditContratCloseAction(vm));
		}
		#endregion

		#region Gestion Edition

		private bool CanEdit()
		{
			return base.SelectedItem != null;
		}

		[RelayCommand(CanExecute = nameof(CanEdit))]
		private void Edit()
		{
			if (base.SelectedItem != null)
			{
				// Only the Id is copied, because the edit view model fetches the full contract
				// from the server using this Id.
				var item = new BContratToEdit
				{
					Id = base.SelectedItem.Id
				};

				var vm = ActivatorUtilities.CreateInstance<ContratEditViewModel>(App.CurrentApp.Services, item);
				UI.OpenWindow<ContratEditView, object>(vm, onClosed: () => EditContratCloseAction(vm));
			}
		}

		/// <summary>
		/// Runs on every close, whether the user saved or cancelled, so the list is always searched
		/// again for the current SiteId.
		/// </summary>
		private void EditContratCloseAction(ContratEditViewModel vm)
		{
			// Actualise la liste des contrats (correspondant au SiteId)
			SearchCommand.Execute(null);
		}
		#endregion
	}
}
