/*
 * Pairs a user with a group inside one company; IsInGroup records whether that user belongs.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserGroupMembershipToEdit
    {
        public AppUserToList? User { get; set; }
        public int CompanyId { get; set; }
        public int UserGroupId { get; set; }
        public bool IsInGroup { get; set; }
    }
}
