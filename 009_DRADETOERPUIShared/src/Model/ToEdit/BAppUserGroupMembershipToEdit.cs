/*
 * Holds one user's membership flag in a user group within a company, exposed as change-notifying
 * properties generated from the private fields.
 */
using Fenvanex.Framework.Net.Core.Model.DTO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BAppUserGroupMembershipToEdit : ObservableObject
    {
        [ObservableProperty]
        private AppUserToList user;
        [ObservableProperty]
        private int companyId;
        [ObservableProperty]
        private int userGroupId;
        [ObservableProperty]
        private bool isInGroup;
    }
}
