/*
 * Editable user group with its name, description, active flag, right categories and member list,
 * each exposed as a change-notifying property by the toolkit's generator.
 */
using DRADETO.ERP.Shared.Model;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BAppUserGroupToEdit : BObjectWithId
    {
        [ObservableProperty]
        private string name;
        [ObservableProperty]
        private string description;
        [ObservableProperty]
        private List<RightCategoryToEdit> rightCategories;
        [ObservableProperty]
        private bool isActive;
        /// <summary>
        /// Only assigning a new list raises a notification; adding or removing items does not,
        /// because List&lt;T&gt; is not observable.
        /// </summary>
        [ObservableProperty]
        private List<BAppUserGroupMembershipToEdit>userGroupMemberships;
    }
}
