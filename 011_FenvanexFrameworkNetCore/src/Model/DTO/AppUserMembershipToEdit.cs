/*
 * User-side membership row: for one user and company, which group it concerns and whether the user
 * is in it.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserMembershipToEdit
    {
        public int UserId { get; set; }
        public int CompanyId { get; set; }
        public AppUserGroupToList? UserGroup { get; set; }
        public bool IsInGroup { get; set; }
    }
}
