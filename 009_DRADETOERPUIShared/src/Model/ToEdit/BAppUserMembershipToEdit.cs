/*
 * Records whether a user belongs to a given group in a company, and calls back to the owning user
 * editor each time that flag changes.
 */
using Fenvanex.Framework.Net.Core.Model.DTO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BAppUserMembershipToEdit : ObservableObject
    {
        [ObservableProperty]
        private int userId;

        [ObservableProperty]
        private int companyId;

        /// <summary>
        /// Required means an object initializer must set UserGroup when the instance is created.
        /// </summary>
        public required AppUserGroupToList UserGroup { get; set; }

        public BERPUserToEdit Parent { get; set; }

        [ObservableProperty]
        private bool isInGroup;

        /// <summary>
        /// The generated setter runs this only when the value differs; with Parent null, nothing is
        /// reported.
        /// </summary>
        partial void OnIsInGroupChanged(bool value)
        {
            Parent?.NotifyMembershipsCountChanged();
        }
    }
}
