/*
 * View model for the list of user groups. Searches run through SearchCoreAsync, which sends the
 * active-only filter to the service, and they run again at start-up, when the filter changes,
 * after a delete, and whenever an entity-changed message for a user group or an ERP user is
 * received. Adding or editing opens an edit window built with the application's services, and its
 * callback broadcasts a group-changed message so that lists refresh. Deleting calls the service
 * once per selected item, then reports how many groups were deleted and how many were deactivated.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	/// <summary>
	/// ViewModel de la vue command "Liste des groupes de permissions"
	/// </summary>
	internal partial class UserGroupsViewModel : ERPListViewModelBase<AppUserGroupToList, DesktopViewSettings>,
										   IRecipient<Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BAppUserGroupToEdit>>,
										   IRecipient<Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BERPUserToEdit>>
	{
		/// <summary>
		/// Titre de la vue
		/// </summary>
		public static readonly string ViewTitle = "Groupes d'utilisateurs";
		/// <summary>
		/// Sous-titre de la vue
		/// </summary>
		public static readonly string ViewSubtitle = "Liste des groupes et des permissions associées";

		/// <summary>
		/// Constructeur
		/// </summary>
		public UserGroupsViewModel(IAppLogger logger,
								   IDesktopUIService uIService,
								   IERPService service,
								   ILocalConfigService<DesktopViewSettings> settingsService) : base(logger, uIService, settingsService, service)
		{
			Title = ViewTitle;
			Subtitle = ViewSubtitle;
			IconKey = "AccountGroupOutline";
		}
		/// <summary>
		/// Initialise la vue
		/// </summary>
		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();

			// The first list load runs only after the base initialization has finished.
			await SearchCommand.ExecuteAsync(null);
		}



		/// <summary>
		/// Lance la recherche des éléments
		/// </summary>
		protected override async Task<BaseSearchResponse<AppUserGroupToList>?> SearchCoreAsync(CancellationToken token)
		{
			var request = BuildBaseRequest<UserGroupSearchRequest>();
			// Only true restricts the search to active groups. Both false and null send null, so
			// the request never asks for inactive groups only.
			request.IsActive = FilterOnlyActiveItems == true ? true : null;

			var search = await _service.UserGroups_Search(request, token);
			if (HandleApiResult(search))
			{
				// When HandleApiResult rejects the response, null is returned instead of the data.
				return search.Data;
			}

			return null;
		}

		/// <summary>
		/// Méthode déclenchée lorsque la sélection des items a changé
		/// </summary>
		public override void OnSelectionChanged()
		{
			base.OnSelectionChanged();

			// Commands re-evaluate CanEdit and CanDeleteSelection only when notified. Without
			// these calls the buttons would keep the enabled state of the previous selection.
			EditCommand.NotifyCanExecuteChanged();
			DeleteSelectionCommand.NotifyCanExecuteChanged();
		}

		#region FILTRES
		/// <summary>
		/// N'afficher que les éléments actifs ?
		/// </summary>
		[ObservableProperty]
		private bool? _filterOnlyActiveItems = true;
		/// <summary>
		/// Evenement déclenché lorsque qu'un filtre a changé
		/// </summary>
		partial void OnFilterOnlyActiveItemsChanged(bool? value)
		{
			// Uses the non-awaited Execute, because a generated partial change hook cannot be
			// async.
			SearchCommand.Execute(null);
		}
		#endregion

		#region RIGHT CLICK
		/// <summary>
		/// Commande : Supprimer les éléments sélectionnés
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanDeleteSelection))]
		private async Task DeleteSelectionAsync()
		{
			if (SelectedItems != null && SelectedItems.Count > 0)
			{
				// When SelectedItem is set, the prompt names that group. Otherwise it quotes
				// SelectedItems.Count.
				var msg = SelectedItem != null ?
						  $"Êtes-vous sûr de vouloir supprimer le groupe '{SelectedItem.Name}' ?"
						: $"Êtes-vous sûr de vouloir supprimer les {SelectedItems.Count} groupes sélectionnés ?";
				if (await UI.ConfirmAsync<ValidationDialogView>(msg, (vm) =>
				{
					vm.MessageTimerInSeconds = 10;
					vm.IconValidationKey = "DeleteAlertOutline";
				}) == true)
				{
					IsBusy = true;

					// A call that fails, or that succeeds with no Data, is counted in neither
					// total, so it does not appear in the final message.
					int nbDelete = 0, nbDeactivated = 0;
					foreach (var selItem in SelectedItems)
					{
						var result = await _service.UserGroup_Delete(selItem.Id);
						if (result.IsSuccess)
						{
							if (result.Data.HasValue)
							{
								if (result.Data.Value == Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deleted)
									nbDelete++;
								else if (result.Data.Value == Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deactivated)
									nbDeactivated++;
							}
						}
					}

					IsBusy = false;

					string message = String.Empty;
					// Example with two groups deleted and one deactivated: the else branch builds
					// "2 suppressions effectuées", a new line, then "1 désactivation effectuée".
					// If nothing succeeded, the else branch also runs and reports zero of each.
					if (nbDelete > 0 && nbDeactivated == 0)
					{
						message += $"Suppression effectuée";
					}
					else if (nbDelete == 0 && nbDeactivated > 0)
					{
						message += $"Désactivation effectuée";
					}
					else
					{
						// The count of 1 selects the singular wording, and every other count,
						// including 0, selects the plural.
						if (nbDelete == 1)
							message += $"{nbDelete} suppression effectuée";
						else
							message += $"{nbDelete} suppressions effectuées";
						message += Environment.NewLine;
						if (nbDeactivated == 1)
							message += $"{nbDeactivated} désactivation effectuée";
						else
							message += $"{nbDeactivated} désactivations effectuées";
					}

					NotifyInfo(message);

					// Reloads the list so that deleted or deactivated groups reflect their new
					// state.
					await SearchCommand.ExecuteAsync(null);
				}
			}
		}
		/// <summary>
		/// Condition : peut-on supprimer les éléments sélectionnés ?
		/// </summary>
		private bool CanDeleteSelection()
		{
			// Reads SelectedItems.Count without a null check, unlike DeleteSelectionAsync. It is
			// re-evaluated when OnSelectionChanged notifies the command.
			return SelectedItems.Count > 0;
		}
		#endregion

		#region TOOLBAR
		/// <summary>
		/// Commande : Ajout
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanAdd))]
		private void Add()
		{
			var newItem = new BAppUserGroupToEdit()
			{
				Name = "<Nouveau groupe>",
				IsActive = true,
				RightCategories = DRADETO.ERP.Shared.Enums.RightCategoriesFromLong(0),
			};

			// ActivatorUtilities fills the constructor from App.CurrentApp.Services and passes
			// newItem as the extra argument.
			var editVM = ActivatorUtilities.CreateInstance<UserGroupEditViewModel>(App.CurrentApp.Services, newItem);
			UI.OpenWindow<UserGroupEditView, object>(editVM, null, false, () =>
			{
				// The callback broadcasts a group-changed message on the default weak-reference
				// messenger. Receive below answers it by re-running the search.
				IMessengerExtensions.Send(WeakReferenceMessenger.Default,
					new Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BAppUserGroupToEdit>());
			});
		}
		/// <summary>
		/// Condition : peut-on effectuer l\'ajout ?
		/// </summary>
		private bool CanAdd()
		{
			return _service != null;
		}

		/// <summary>
		/// Commande : Edition
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanEdit))]
		private void Edit()
		{
			if (SelectedItem != null)
			{
				// Only the Id of the list row is copied into the edit object, and its other
				// properties keep their defaults.
				var newItem = new BAppUserGroupToEdit()
				{
					Id = SelectedItem.Id,
				};

				var editVM = ActivatorUtilities.CreateInstance<UserGroupEditViewModel>(App.CurrentApp.Services, newItem);
				UI.OpenWindow<UserGroupEditView, object>(editVM, null, false, () =>
				{
					IMessengerExtensions.Send(WeakReferenceMessenger.Default,
						new Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BAppUserGroupToEdit>());
				});
			}
		}
		/// <summary>
		/// Condition : peut-on éditer l'élément ?
		/// </summary>
		private bool CanEdit()
		{
			return SelectedItem != null;
		}
		#endregion

		#region RECEPTION D\'EVENEMENTS
		/// <summary>
		/// Reçoit les notifications
		/// </summary>
		public void Receive(Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BAppUserGroupToEdit> message)
		{
			// A change to any group triggers a full search with the current filter. The content of
			// the message is not used.
			SearchCommand.Execute(null);
		}
		public void Receive(Fenvanex.Framework.Net.UI.Core.Messages.EntityChangedMessage<BERPUserToEdit> message)
		{
			// Changes to users also refresh this list, using the same search path as group
			// changes.
			SearchCommand.Execute(null);
		}
		#endregion
	}
}
