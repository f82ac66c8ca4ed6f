/*
 * Drives a form that creates or edits a user group and its per-company user memberships.
 * Initialization runs the base setup, loads the group, then loads the companies, which selects the
 * first company and so fills the membership grid. An existing group is fetched from the service,
 * while a new one gets one membership for every user in every company, all outside the group.
 * DisplayedUsers filters those memberships by the selected company and, optionally, by active
 * users, and both filter setters raise its change notice. Saving sends the group to the service
 * and returns the id it gives back, or null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using DRADETO.ERP.Shared.Model.Service;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

/// <summary>
/// ViewModel for creating or editing user groups (permission groups)
/// </summary>

internal partial class UserGroupEditViewModel : ERPFormViewModelBase<BAppUserGroupToEdit>
{
	/// <summary>
	/// Filled by LoadCompaniesAsync with active companies first, then by name.
	/// </summary>
	[ObservableProperty]
	private List<AppCompanyToList> companies;


	#region Overrides

	public override string Title
	{
		get
		{
			// A missing Id means the group has not been saved yet.
			if (ItemToEdit == null || ItemToEdit.Id == null)
				return "Nouveau groupe";
			return $"Modification du groupe {ItemToEdit?.Name}";
		}
	}

	public override string IconKey => "Pencil";

	public override string Subtitle
	{
		get
		{
			// While busy, the subtitle shows the current status text instead.
			if (IsBusy)
				return Status;

			if (ItemToEdit == null || ItemToEdit.Id == null)
				return "Renseignez les informations du nouveau groupe";

			return $"Modifiez les informations ou les droits du groupe {ItemToEdit?.Name}";
		}
	}

	#endregion

	#region Collections utilisateurs

	public List<BAppUserGroupMembershipToEdit> DisplayedUsers
	{
		get
		{
			// Returns null unless a company with a positive Id is selected and memberships exist.
			// For example, with active-only on, only memberships of that company whose User is set
			// and active are shown.
			if (SelectedCompany != null && SelectedCompany.Id > 0 && ItemToEdit != null && ItemToEdit.UserGroupMemberships != null)
			{
				return ItemToEdit.UserGroupMemberships.Where(o => o.CompanyId == SelectedCompany.Id && (!UsersShowOnlyActives || (o.User != null && o.User.IsActive))).ToList();
			}
			return null;
		}
	}

	#endregion

	#region Sélection des utilisateurs dans les groupes

	public AppCompanyToList SelectedCompany
	{
		get => selectedCompany;
		set
		{
			// DisplayedUsers is computed, so SetProperty alone would not refresh it and the notice
			// is raised explicitly.
			if (!ReferenceEquals(selectedCompany, value))
			{
				SetProperty(ref selectedCompany, value);

				OnPropertyChanged(nameof(DisplayedUsers));
			}
		}
	}

	private AppCompanyToList selectedCompany;

	public bool UsersShowOnlyActives
	{
		get => usersShowOnlyActives;
		set
		{
			if (usersShowOnlyActives != value)
			{
				SetProperty(ref usersShowOnlyActives, value);

				OnPropertyChanged(nameof(DisplayedUsers));
			}
		}
	}

	/// <summary>
	/// Starts as true, so the grid hides inactive users at first.
	/// </summary>
	private bool usersShowOnlyActives = true;

	#endregion

	public UserGroupEditViewModel(
		IAppLogger appLogger,
		IDesktopUIService uiService,
		IERPService service,
		ERPAccountStore accountStore,
		BAppUserGroupToEdit instance =null!) : base(
			appLogger,
			uiService,
			service,
			accountStore,
			instance)
	{ }

	protected override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		await LoadEntityAsync();
		// Companies load last, so setting SelectedCompany raises the DisplayedUsers notice after
		// the entity load has run.
		await LoadCompaniesAsync();
	}

	protected override async Task<BAppUserGroupToEdit> LoadEntityCoreAsync()
	{
		if (ItemToEdit != null)
		{
			if (ItemToEdit.Id.HasValue)
			{
				// A null result, a result rejected by HandleApiResult or empty data all yield
				// null.
				var result = await _service.UserGroup_GetForEdit(ItemToEdit.Id.Value);

				if (result != null && HandleApiResult(result) && result.Data != null)
				{
					return result.Data;
				}
				else
				{
					return null;
				}
			}
			else
			{
				// A new group gets unfiltered searches for all users and all companies.
				var allUsers = await _service.ErpUsers_Search(new ErpUsersSearchRequest(), default);
				var companies = await _service.Companies_SearchAsync(new CompanySearchRequest());

				if (ItemToEdit.UserGroupMemberships == null)
				{
					ItemToEdit.UserGroupMemberships = new List<BAppUserGroupMembershipToEdit>();
				}
				if (allUsers.Data != null && allUsers.Data.Items != null)
				{
					if (companies != null && companies.Data != null && companies.Data.Items != null)
					{
						// Builds the user-by-company cross product, so 3 users and 2 companies add
						// 6 memberships to any already in the list.
						foreach (var user in allUsers.Data.Items)
						{
							foreach (var company in companies.Data.Items)
							{
								ItemToEdit.UserGroupMemberships.Add(new BAppUserGroupMembershipToEdit()
								{
									User = user,
									CompanyId = company.Id.Value,
									UserGroupId = 0, //même en création on laisse 0,
																 //car le Guid est null comme toEdit na pas chargé de données
																 //AppUserGroup and on peut pas l'assigner
									IsInGroup =false
								});

							}
						}
					}
				}
				return ItemToEdit;
			}
		}
		else
		{
			return null;
		}
	}

	protected async Task LoadCompaniesAsync()
	{
		var results = await _service.Companies_SearchAsync(new CompanySearchRequest());

		if (results != null && HandleApiResult(results) && results.Data != null)
		{
			Companies = results.Data.Items
				?.OrderByDescending(o => o.IsActive)
				.ThenBy(o => o.CompanyName)
				.ToList();

			SelectedCompany = Companies?.FirstOrDefault();
		}
	}

	protected override bool CanSave()
	{
		// Saving also needs a loaded group with a non-blank name.
		return base.CanSave()
			&& ItemToEdit != null
			&& !string.IsNullOrWhiteSpace(ItemToEdit.Name);
	}

	protected override async Task<object> SaveCoreAsync()
	{
		int? resultId = null;

		if (ItemToEdit != null)
		{
			var result = await _service.UserGroup_Edit(ItemToEdit);
			if (result != null)
			{
				if (HandleApiResult(result))
				{
					if (result.Data.HasValue)
					{
						resultId = result.Data.Value;
					}
				}
			}
		}

		// Stays null when there is no group, no result, a rejected result or no returned id.
		return resultId;
	}
}
