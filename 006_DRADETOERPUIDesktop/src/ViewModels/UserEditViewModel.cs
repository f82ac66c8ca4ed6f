/*
 * Form for creating or editing an ERP user. A user with an id is reloaded from the server when the
 * form initializes, and saving sends the whole record through User_Edit. Title and subtitle depend
 * on whether the record has an id, and the subtitle shows the busy status while work runs.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

/// <summary>
/// Création ou modification d'un utilisateur de l'ERP.
/// </summary>
internal partial class UserEditViewModel : ERPFormViewModelBase<BERPUserToEdit>
{
	public override string Title
		=> ItemToEdit?.Id == null ? "Nouvel utilisateur" : $"Modification de l'utilisateur {ItemToEdit.FirstName} {ItemToEdit.LastName}";

	public override string IconKey => ErpIcons.UserForm;

	public override string Subtitle
		=> IsBusy ? Status
		: ItemToEdit?.Id == null ? "Renseignez les informations du nouvel utilisateur"
		: "Modifiez les informations de l'utilisateur";

	/// <summary>
	/// The form can be opened without a record; ItemToEdit then stays null and CanSave stays false.
	/// </summary>
	public UserEditViewModel(
		IAppLogger appLogger,
		IDesktopUIService uiService,
		IERPService service,
		ERPAccountStore accountStore,
		BERPUserToEdit instance = null!) : base(appLogger, uiService, service, accountStore, instance)
	{ }

	protected override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		await LoadEntityAsync();
	}

	/// <summary>
	/// Un utilisateur existant est rechargé depuis le serveur ; un nouveau reste tel que préparé par l'appelant.
	/// </summary>
	protected override async Task<BERPUserToEdit> LoadEntityCoreAsync()
	{
		if (ItemToEdit?.Id is not int id)
			return ItemToEdit;

		var result = await _service.User_GetForEdit(id);
		// A missing, failed or empty response gives null rather than the record that was passed
		// in.
		return result != null && HandleApiResult(result) && result.Data != null ? result.Data : null;
	}

	/// <summary>
	/// UserName needs at least one non-whitespace character; for example, "  " blocks saving.
	/// </summary>
	protected override bool CanSave()
		=> base.CanSave() && ItemToEdit != null && !string.IsNullOrWhiteSpace(ItemToEdit.UserName);

	protected override async Task<object> SaveCoreAsync()
	{
		if (ItemToEdit == null)
			return null;

		var result = await _service.User_Edit(ItemToEdit);
		// Null when the call fails, so callers get no result.
		return result != null && HandleApiResult(result) ? result.Data : null;
	}
}
