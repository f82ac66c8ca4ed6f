/*
 * Edits a user group with its access-rights value and the membership rows listed for it; a new
 * group starts active.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserGroupToEdit
    {
        public int? Id { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public long? AccessRights { get; set; }
        public List<AppUserGroupMembershipToEdit>? UserGroupMemberships { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
