/*
 * Backs the window that edits one intervention. On load it fetches the intervention (or
 * pre-assigns technicians to a new one by postal code), then the active technicians, then the
 * site's lightning conductors, and sets the read-only flags from completion state and user rights.
 * Ticking technicians keeps the list of responsable candidates in sync. Save stays disabled while
 * the planning dates or the responsable choice are inconsistent. Saving can offer to create an
 * invoice, and commands open related site, quote and lightning-conductor windows or produce PDF
 * reports.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Enums = DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	internal partial class InterventionEditViewModel : ERPFormViewModelBase<BInterventionToEdit>
	{
		/// <summary>
		/// Receives its link type and id from LoadEntityCoreAsync once an existing intervention is
		/// loaded.
		/// </summary>
		[ObservableProperty] private FilesViewModel interventionFilesVM;

		/// <summary>
		/// Quote linked through DevisId, filled by LoadDevisAsync.
		/// </summary>
		[ObservableProperty] private BDevisToEdit devis;

		/// <summary>
		/// Starts false; LoadEntityCoreAsync only ever sets it to true and never resets it to
		/// false.
		/// </summary>
		[ObservableProperty] private bool? isReadOnly = false;
		[ObservableProperty] private bool? isRealisationLocked = false;
		/// <summary>
		/// Whether the intervention was already finished when it was loaded; SaveCoreAsync prompts
		/// for an invoice only while this is false, and sets it true once an invoice is created.
		/// </summary>
		[ObservableProperty] private bool? isInterventionTermine_Ouverture = false;

		/// <summary>
		/// Every active technician wrapped with a checkbox state; the checked ones become the
		/// intervention's assigned users on save.
		/// </summary>
		[ObservableProperty] private ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect;
		/// <summary>
		/// Subset of the checked technicians offered as responsable, kept in sync by
		/// RefreshUsersForResponsable.
		/// </summary>
		[ObservableProperty] private ObservableCollection<AppUserToList> usersForResponsable;

		[ObservableProperty] private ObservableCollection<ParatonnerreToList> listeParatonnerres;
		[ObservableProperty] private ParatonnerreToList selectedParatonnerre;

		#region Properties

		/// <summary>
		/// An Id marks an already stored intervention, so the title names its site; otherwise it
		/// reads as a creation.
		/// </summary>
		public override string Title => ItemToEdit?.Id is not null
			? $"Saisie rapport d'intervention du site {ItemToEdit?.Site?.Nom_Site}"
			: "Nouvelle intervention";

		public override string IconKey => "Pencil";

		public override string Subtitle => ItemToEdit?.Site?.NomClient is not null
			? $"Site du client {ItemToEdit.Site.NomClient}"
			: "Renseignez les informations de la nouvelle intervention";

		/// <summary>
		/// Each pair holds an enum value and its string, as returned by the matching Enums helper.
		/// </summary>
		public List<Tuple<Enums.Etat_Joug, string>> Liste_Etat_Joug => Enums.Etat_Joug_GetAll();
		public List<Tuple<Enums.Etat_Ferrures, string>> Liste_Etat_Ferrures => Enums.Etat_Ferrures_GetAll();
		public List<Tuple<Enums.Etat_Battant, string>> Liste_Etat_Battant => Enums.Etat_Battant_GetAll();
		public List<Tuple<Enums.Etat_Chape, string>> Liste_Etat_Chape => Enums.Etat_Chape_GetAll();

		#endregion

		#region Misc Logic
		/// <summary>
		/// True when exactly one of the two planning dates is filled: a start with no end, or an
		/// end with no start; both empty or both set gives false.
		/// </summary>
		public bool HasPlanifcationAlert
		{
			get
			{
				if(ItemToEdit is not null)
				{
					if((ItemToEdit.Date_Planifiee_Debut.HasValue && !ItemToEdit.Date_Planifiee_Fin.HasValue)
						|| (!ItemToEdit.Date_Planifiee_Debut.HasValue && ItemToEdit.Date_Planifiee_Fin.HasValue))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gives the message for whichever planning date is missing, matching the two cases of
		/// HasPlanifcationAlert, and null otherwise.
		/// </summary>
		public string? PlanifcationAlertMessage
		{
			get
			{
				if(ItemToEdit is not null)
				{
					if(ItemToEdit.Date_Planifiee_Debut.HasValue && !ItemToEdit.Date_Planifiee_Fin.HasValue)
					{
						return "Veuillez saisir une date de fin de planification";
					}
					else if(!ItemToEdit.Date_Planifiee_Debut.HasValue && ItemToEdit.Date_Planifiee_Fin.HasValue)
					{
						return "Veuillez saisir une date de début de planification";
					}
				}

				return null;
			}
		}
		/// <summary>
		/// Raised only when two or more technicians are ticked and none is chosen as responsable;
		/// with a single technician no responsable is required.
		/// </summary>
		public bool HasResponsableAlert
		{
			get
			{
				var selectedUsers = AllUsersToSelect?.Where(o => o.IsSelected);
				if(selectedUsers is not null && selectedUsers.Count() > 1)
				{
					if(!ItemToEdit.ResponsableUserId.HasValue)
					{
						return true;
					}
				}

				return false;
			}
		}
		#endregion

		#region Security
		/// <summary>
		/// Holders of this right can still edit an intervention that was finished when opened;
		/// LoadEntityCoreAsync locks it for everyone else.
		/// </summary>
		private bool CanUserModifyTermine
		{
			get
			{
				if(_accountStore is not null && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Interventions_Terminees_Modification))
				{
					return true;
				}

				return false;
			}
		}
		#endregion

		public InterventionEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, FilesViewModel interventionFilesViewModel, BInterventionToEdit instance)
			: base(appLogger, uiService, service, accountStore, instance)
		{
			// Created up front so bindings and RefreshUsersForResponsable never meet a null
			// collection before loading finishes.
			AllUsersToSelect = new();
			UsersForResponsable = new();

			InterventionFilesVM = interventionFilesViewModel;
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();

			// Order matters: the entity supplies SelectedUserIds, which LoadUsersAsync reads to
			// tick the checkboxes, and the Site, which LoadParatonnerresAsync needs.
			await LoadEntityAsync();

			await LoadUsersAsync();

			await LoadParatonnerresAsync();
		}

		protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnItemToEditPropertyChanged(e);

			// Each edited field that feeds an alert re-notifies the computed property and
			// re-evaluates SaveCommand, since CanSave depends on those alerts.
			if(e.PropertyName == nameof(BInterventionToEdit.SelectedUserIds))
			{
				RefreshUsersForResponsable();
				OnPropertyChanged(nameof(HasResponsableAlert));
				SaveCommand.NotifyCanExecuteChanged();
			}

			if(e.PropertyName == nameof(BInterventionToEdit.ResponsableUserId))
			{
				OnPropertyChanged(nameof(HasResponsableAlert));
				SaveCommand.NotifyCanExecuteChanged();
			}

			if(e.PropertyName == nameof(BInterventionToEdit.Date_Planifiee_Debut) || e.PropertyName == nameof(BInterventionToEdit.Date_Planifiee_Fin))
			{
				OnPropertyChanged(nameof(HasPlanifcationAlert));
				OnPropertyChanged(nameof(PlanifcationAlertMessage));
				SaveCommand.NotifyCanExecuteChanged();
			}
		}

		protected override void OnItemToEditChanged()
		{
			base.OnItemToEditChanged();

			// These commands' availability depends on the new item's Site and DevisId.
			ShowSiteCommand.NotifyCanExecuteChanged();
			ShowDevisCommand.NotifyCanExecuteChanged();

			if(ItemToEdit is not null)
			{
				if(ItemToEdit.DevisId.HasValue)
				{
					// Runs the generated command without awaiting it, so the quote arrives after
					// this method returns.
					LoadDevisCommand.Execute(null);
				}
			}
		}

		protected override void RefreshCommandsState()
		{
			base.RefreshCommandsState();
		}

		/// <summary>
		/// An Id above zero means a stored intervention; a null, zero or negative Id takes the
		/// new-intervention branch below.
		/// </summary>
		protected override async Task<BInterventionToEdit?> LoadEntityCoreAsync()
		{
			if(ItemToEdit is not null && ItemToEdit.Id > 0)
			{
				var result = await _service.Intervention_GetForEditAsync((int)ItemToEdit.Id!);

				if(result is not null && HandleApiResult(result) && result.Data is not null)
				{
					InterventionFilesVM.FileLinkType = Enums.FileLinkType.Intervention;
					InterventionFilesVM.FileLinkId = result.Data?.Id;

					// Records the state at opening, before the user can tick "terminée" in the
					// form.
					IsInterventionTermine_Ouverture = result.Data?.Intervention_Terminee ?? false;

					// A finished intervention without the modification right is fully locked;
					// otherwise one with an attached AppFileId is read-only but its realisation
					// part stays editable.
					if(result.Data is not null && result.Data.Intervention_Terminee && !CanUserModifyTermine)
					{
						IsReadOnly = true;
						IsRealisationLocked = true;
					}
					else if(result.Data?.AppFileId is not null)
					{
						IsReadOnly = true;
						IsRealisationLocked = false;
					}

					return result.Data;
				}

				return null;
			}
			else if(ItemToEdit is not null)
			{
				// code for LoadUsersAsync to load users before
				var resultTechnicienCodesPostaux = await _service.User_GetCodesPostauxInterventions(new UserCodesPostauxInterventionsRequest());

				if(resultTechnicienCodesPostaux is not null && resultTechnicienCodesPostaux.Data is not null && resultTechnicienCodesPostaux.Data.Items is not null)
				{
					var techniciens = resultTechnicienCodesPostaux.Data.Items;

					// recuperer le code postal du client lié au site
					var codePostalRef = ItemToEdit.Site?.CodePostalSiteOrClient;

					if(!string.IsNullOrEmpty(codePostalRef))
					{
						// matching sur "ce code postal commence par l'un des codes postal du technicien
						var userIds = techniciens
									.Where(u => u.CodePostaux != null &&
												u.CodePostaux.Any(cp => codePostalRef.StartsWith(cp)))
									.Select(o => o.UserId);

						if(userIds != null)
						{
							if(ItemToEdit.SelectedUserIds == null)
							{
								ItemToEdit.SelectedUserIds = new();
							}

							// Appends to any ids already present in SelectedUserIds.
							ItemToEdit.SelectedUserIds.AddRange(userIds);
						}
					}
				}
			}

			return ItemToEdit;
		}

		private async Task LoadUsersAsync()
		{
			// Only active technicians are offered.
			var result = await _service.ErpUsers_Search(new ErpUsersSearchRequest() { IsActive = true, IsTechnicien = true }, default);

			if(result is not null && HandleApiResult(result))
			{
				List<AppUserToList> items = result.Data?.Items;

				if(items is not null)
				{

					// Replaces the whole collection so the view rebinds to the freshly built list.
					AllUsersToSelect = new ObservableCollection<ModelBaseToSelect<AppUserToList>>();

					foreach(var user in items.OrderBy(o => o.FullName))
					{
						bool selected = false;

						if(ItemToEdit is not null && ItemToEdit.SelectedUserIds is not null)
						{
							// An existing intervention's saved assignments, or the postal-code
							// preselection of a new one, decide the initial tick.
							selected = ItemToEdit.SelectedUserIds.Contains(user.Id);
						}

						var item = new ModelBaseToSelect<AppUserToList>(user, selected);
						AllUsersToSelect.Add(item);
						// Toggling any checkbox rebuilds the responsable candidates through
						// AddedUser_PropertyChanged.
						item.PropertyChanged += AddedUser_PropertyChanged;
					}
				}

				RefreshUsersForResponsable();
			}
		}

		private void AddedUser_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RefreshUsersForResponsable();
		}

		private async Task LoadParatonnerresAsync()
		{
			// Without a site there is nothing to search, and the list keeps its previous value.
			if(ItemToEdit is not null && ItemToEdit.Site is not null)
			{
				var result = await _service.Paratonnerres_Search(new ParatonnerreSearchRequest() { SiteId = ItemToEdit.Site.Id }, default);

				if(result is not null && HandleApiResult(result))
				{
					if(result.Data is not null && result.Data.Items is not null)
					{
						ListeParatonnerres = new ObservableCollection<ParatonnerreToList>(result.Data.Items);
					}
				}
			}
		}

		/// <summary>
		/// Generates LoadDevisCommand, which OnItemToEditChanged executes.
		/// </summary>
		[RelayCommand]
		private async Task LoadDevisAsync()
		{
			if(ItemToEdit is not null)
			{
				if(ItemToEdit.DevisId.HasValue)
				{
					var result = await _service.Devis_GetForEditAsync((int)ItemToEdit.DevisId.Value);

					if(result is not null && HandleApiResult(result))
					{
						Devis = result.Data;
					}
				}
			}
		}

		/// <summary>
		/// Brings UsersForResponsable in line with the ticked users without recreating it. Example:
		/// ticked A and B with candidates B and C gives A added, C removed, leaving A and B, then
		/// sorted by last name.
		/// </summary>
		private void RefreshUsersForResponsable()
		{
			if(ItemToEdit is not null && AllUsersToSelect is not null)
			{
				var objs = AllUsersToSelect.Where(o => o.IsSelected && !UsersForResponsable.Any(u => u.Id == o.ItemToSelect.Id));

				if(objs.Any())
				{
					foreach (var obj in objs) UsersForResponsable.Add(obj.ItemToSelect);
				}

				var selectedOldUsersForResponsable = UsersForResponsable.Where(o => !AllUsersToSelect.Any(u => u.IsSelected && u.ItemToSelect.Id == o.Id)).ToList();

				if(selectedOldUsersForResponsable.Any())
				{
					foreach(var user in selectedOldUsersForResponsable)
					{
						UsersForResponsable.Remove(user);
					}
				}
			}
			else
			{
				// With no item or no user list, no candidate can remain.
				UsersForResponsable.Clear();
			}


			UsersForResponsable.Sort(o => o.LastName, false);

			// The candidate set changed, so the alert and SaveCommand are re-evaluated.
			OnPropertyChanged(nameof(HasResponsableAlert));
			SaveCommand.NotifyCanExecuteChanged();
		}

		protected override bool CanSave()
		{
			// Either alert blocks saving before the base rules are consulted.
			if(HasPlanifcationAlert || HasResponsableAlert)
			{
				return false;
			}

			return base.CanSave();
		}

		protected override async Task<object?> SaveCoreAsync()
		{
			int? interventionId = null;

			if(ItemToEdit is not null)
			{
				// Captured before SelectedUserIds is rebuilt and written back afterwards, so the
				// value sent is the responsable chosen before the rebuild.
				var responableUserId = ItemToEdit.ResponsableUserId;

				// Rebuilt from the checkbox state rather than trusting the list loaded earlier.
				ItemToEdit.SelectedUserIds = new();

				foreach(var user in (AllUsersToSelect.Where(o => o.IsSelected)))
				{
					ItemToEdit.SelectedUserIds.Add(user.ItemToSelect.Id);
				}

				ItemToEdit.ResponsableUserId = responableUserId;

				var result = await _service.Intervention_EditAsync(ItemToEdit);

				if(result is not null && HandleApiResult(result))
				{
					if(result.Data is not null)
					{
						interventionId = result.Data.Value;

						// Offers an invoice only when none exists and the intervention became
						// finished in this session; if the user declines, the next save asks
						// again.
						if(ItemToEdit.FactureId == null && ItemToEdit.Intervention_Terminee == true && IsInterventionTermine_Ouverture==false)
						{
							bool facturer = await UI.ConfirmAsync<ValidationDialogView>("Voulez-vous créer une facture pour l'intervention ?", vm =>
							{
								vm.IconValidationKey = "DeleteAlertOutline";
								vm.LabelForValidation = "Facturer";
							});

							if (facturer)
							{
								var res = await _service.Intervention_CreateFactureAsync(interventionId.Value, _accountStore.CurrentCompany?.Id);

								if (res is not null && HandleApiResult(res))
								{
									if (res.Data != null)
									{
										ItemToEdit.FactureId = res.Data.Value;
										// Marking it as finished at opening stops later saves from
										// offering a second invoice.
										IsInterventionTermine_Ouverture = true;
										NotifySuccess("Facture créée avec succès !");
									}
								}
							}

						}
					}
				}
			}

			return interventionId;
		}

		/// <summary>
		/// Always true, so the command stays enabled; EditInterventionParatonnerre does nothing
		/// without a selected lightning conductor.
		/// </summary>
		private bool CanEditInterventionParatonnerre()
		{
			return true;
		}
		[RelayCommand(CanExecute = nameof(CanEditInterventionParatonnerre))]
		private void EditInterventionParatonnerre()
		{
			if(SelectedParatonnerre != null)
			{
				// The editor is keyed by this intervention and the selected lightning conductor;
				// its view model is built from the application's service container.
				var item = new BInterventionParatonnerreToEdit() { InterventionId = ItemToEdit?.Id, ParatonnerreId = SelectedParatonnerre.Id };
				var vm = ActivatorUtilities.CreateInstance<InterventionParatonnerreEditViewModel>(App.CurrentApp.Services, item);

				UI.OpenWindow<InterventionParatonnerreEditView, object>(vm);
			}
		}

		private bool CanShowSite()
		{
			return ItemToEdit is not null && ItemToEdit.Site is not null;
		}
		[RelayCommand(CanExecute = nameof(CanShowSite))]
		private void ShowSite()
		{
			if(ItemToEdit is not null && ItemToEdit.Site is not null)
			{
				var item = new BSiteToEdit() { Id = ItemToEdit.Site.Id };
				var vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, item);

				// When the site window closes, a change message is broadcast so any listener for
				// site edits can refresh.
				UI.OpenWindow<SiteEditView, object>(vm, onClosed: () => { WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>()); });
			}
		}

		private bool CanShowDevis()
		{
			return (ItemToEdit is not null && ItemToEdit.DevisId.HasValue);
		}
		[RelayCommand(CanExecute = nameof(CanShowDevis))]
		private void ShowDevis()
		{
			if(ItemToEdit is not null)
			{
				if(ItemToEdit.DevisId.HasValue)
				{
					// The quote is opened in the context of the current company.
					var item = new BDevisToEdit() { Id = ItemToEdit.DevisId, CompanyId = _accountStore.CurrentCompanyId };
					var vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, item);

					UI.OpenWindow<DevisEditView, object>(vm);
				}
			}
		}

		/// <summary>
		/// Reports can only be printed for a stored intervention, one with an Id; PrintAsync and
		/// PrintAndEmailAsync share this check.
		/// </summary>
		private bool CanPrint()
		{
			return ItemToEdit is not null && ItemToEdit.Id != null;
		}

		[RelayCommand(CanExecute = nameof(CanPrint))]
		private async Task PrintAsync()
		{
			// The finally block clears the busy flag even when the service call throws.
			IsBusy = true;
			try
			{
				if(ItemToEdit is not null)
				{
					int companyId = _accountStore.CurrentCompany?.Id ?? 1;
					var result = await _service.Intervention_PrintAsync(ItemToEdit, companyId);

					if(result?.Data?.ReportData is not null)
					{
						// The PDF is named after the intervention, for example
						// Intervention_42_Rapport.pdf for Id 42.
						_service.OpenByteArrayAsPdf($"Intervention_{ItemToEdit.Id}_Rapport.pdf", result.Data.ReportData);
					}
				}
			}
			finally
			{
				IsBusy = false;
			}          
		}

		[RelayCommand(CanExecute = nameof(CanPrint))]
		private async Task PrintAndEmailAsync()
		{
			IsBusy = true;
			try
			{
				if(ItemToEdit?.Site is not null)
				{
					// Without a client on the site nothing is generated or mailed.
					if(ItemToEdit.Site.Client_Id.HasValue)
					{
						int companyId = _accountStore.CurrentCompany?.Id ?? 1;
						// A failed client lookup is reported; the mail still opens, without a
						// recipient (MailHelper accepts a null client, as the other mail commands do).
						var clientResult = await _service.Client_GetForEditAsync(ItemToEdit.Site.Client_Id.Value);
						HandleApiResult(clientResult);

						var result = await _service.Intervention_PrintAsync(ItemToEdit, companyId);

						if(result is not null && result.Data is not null && result.Data.ReportData is not null)
						{
							// The mail is dated with the intervention date, or today when none is
							// set.
							await MailHelper.PrepareAndOpenEmailAsync(_service, result.Data.ReportData, null, clientResult.Data, $"Intervention_{ItemToEdit.Id}_Rapport", ItemToEdit.Date_Intervention.HasValue ? ItemToEdit.Date_Intervention.Value.ToDateTime() : DateTime.Today, ItemToEdit.Site, "Votre rapport d'intervention", $"Veuillez trouver ci-joint votre rapport d'intervention du {ItemToEdit.Date_Intervention}.");
						}
					}
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		private bool CanPrintParatonnerre()
		{
			return SelectedParatonnerre is not null;
		}

		[RelayCommand(CanExecute = nameof(CanPrintParatonnerre))]
		private async Task PrintParatonnerreAsync()
		{
			IsBusy = true;
			try
			{
				if(SelectedParatonnerre is not null)
				{
					var result = await _service.InterventionParatonnerre_GetForEditAsync(ItemToEdit?.Id, SelectedParatonnerre.Id.Value);

					if(result is not null)
					{
						if(result.Data is not null)
						{
							int companyId = _accountStore.CurrentCompany?.Id ?? 1;
							// The report's responsable is the chosen one, otherwise the single
							// ticked technician, otherwise none; two ticked technicians with no
							// choice gives null.
							int? responsableUserId = null;

							if(ItemToEdit is not null && ItemToEdit.ResponsableUserId.HasValue)
							{
								responsableUserId = ItemToEdit.ResponsableUserId;
							}
							else if(ItemToEdit is not null && AllUsersToSelect is not null)
							{
								var selectedUsers = AllUsersToSelect.Where(o => o.IsSelected);

								if(selectedUsers.Count() == 1)
								{
									var responsableResults = selectedUsers.First();

									responsableUserId = responsableResults?.ItemToSelect.Id;
								}
							}

							var resultFacture = await _service.InterventionParatonnerre_PrintAsync(result.Data, ItemToEdit?.Date_Intervention, responsableUserId, companyId);

							if(resultFacture is not null && resultFacture.Data is not null && resultFacture.Data.ReportData is not null)
							{
								_service.OpenByteArrayAsPdf($"InterventionParatonnerre_{SelectedParatonnerre.Id}_Rapport.pdf", resultFacture.Data.ReportData);
							}

						}
					}
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Generated hook for SelectedParatonnerre, needed because CanPrintParatonnerre depends on
		/// the selection.
		/// </summary>
		partial void OnSelectedParatonnerreChanged(ParatonnerreToList? value)
		{
			PrintParatonnerreCommand.NotifyCanExecuteChanged();
		}
	}
}
