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
namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	internal partial class ContratEditViewModel : ERPFormViewModelBase<BContratToEdit>
	{
		#region Override Properties / Functions

		public override string Title
		{
			get
			{
				// A null Id means the contract has not been saved yet, so the form is in creation
				// mode.
				if (ItemToEdit?.Id == null)
					return "Nouveau contrat";
				else
					return "Modification d'un contrat";
			}
		}
		public override string IconKey
		{
			get
			{
				return "Pencil";
			}
		}
		public override string Subtitle
		{
			get
			{
				if (ItemToEdit?.Id == null)
					return "Renseignez les informations du nouveau Contrat";
				else
					return "Modifiez les informations du contrat";
			}
		}

		private bool CanUserEditSite
		{
			get
			{
				// Only users allowed to edit the organisation chart may change a site's contracts.
				if (_accountStore != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
					return true;
				else
					return false;
			}
		}

		[ObservableProperty]
		private bool? isReadOnly = false;
		#endregion

		// Sous vues de la vue d'édition
		[ObservableProperty]
		private FilesViewModel contratFilesVM;

		[ObservableProperty]
		private List<TypeContratToList> typesContrats;

		public ContratEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, FilesViewModel contratFilesViewModel, BContratToEdit instance)
			: base(appLogger, uiService, service, accountStore, instance)
		{
			this.ContratFilesVM = contratFilesViewModel;
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			// The entity is loaded before the contract types; LoadEntityCoreAsync also points the
			// files sub-view at the contract Id.
			await LoadEntityAsync();
			await LoadTypesContratsAsync();
		}

		/// <summary>
		/// Obtient le BContratToEdit correspondant à l'ID dans _itemToEditId. Cette méthode doit être appelée explicitement depuis la méthode InitializeAsync
		/// </summary>
		protected override async Task<BContratToEdit> LoadEntityCoreAsync()
		{
			// Pas d'appel direct à la surcharge Initialize() de la base
			// car on ne connait pas l'Id tant qu'on n'appelle pas LoadEntityAsync();
			ContratFilesVM.FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Contrat;
			// For a new contract this stays null, so the files sub-view has no contract to attach
			// files to yet.
			ContratFilesVM.FileLinkId = ItemToEdit?.Id;

			if (ItemToEdit != null && ItemToEdit?.Id != null)
			{
				// An existing contract is always reloaded in full from the server; the passed
				// instance only carries its Id.
				var serviceResult = await _service.Contrat_GetForEditAsync((int)ItemToEdit.Id);
				if (serviceResult != null && HandleApiResult(serviceResult) && serviceResult.Data != null)
					return serviceResult.Data;
			}
			else
				return ItemToEdit ?? new BContratToEdit();

			// Reached when the server call fails or returns no data.
			return null;
		}

		private async Task LoadTypesContratsAsync()
		{
			// Récupère la liste des types de contrat de la société depuis le serveur
			var request = new TypeContratSearchRequest { CompanyId = _accountStore.CurrentCompanyId };
			var result = await _service.TypesContrats_Search(request, CancellationToken.None); // L'annulation est déjà gérée dans l'API
			if (result != null && HandleApiResult(result))
				TypesContrats = result.Data?.Items;
		}

		/// <summary>
		/// Surcharge pour affiner la règle de gestion spécifique à cette vue
		/// </summary>
		protected override bool CanSave()
		{
			// The permission check is combined with the base rules, so a valid form still cannot
			// be saved without the right.
			return CanUserEditSite && base.CanSave();
		}

		protected override async Task<object> SaveCoreAsync()
		{
			int? resultId = null;
			if (ItemToEdit != null)
			{
				var result = await _service.Contrat_EditAsync(ItemToEdit);
				if (result != null && HandleApiResult(result))
				{
					if (result.Data != null)
						resultId = result.Data.Value;
				}
			}

			// Null when the save failed or returned no data; otherwise the Id sent back by the
			// server.
			return resultId;   // Null si Save pas OK ou == Id 
		}
	}
}
