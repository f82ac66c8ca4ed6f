/*
 * List row for a user group: name, description, optional access-rights value and active flag.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserGroupToList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long? AccessRights { get; set; }
        public bool IsActive { get; set; }
    }
}
