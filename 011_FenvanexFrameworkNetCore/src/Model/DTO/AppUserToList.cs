using Fenvanex.Framework.Net.Core.Attributes;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserToList
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [Encrypted]
        public string Email { get; set; }
        public string PrimaryHexColor { get; set; }
        [Encrypted]
        public string SecurityIdentifier { get; set; }
        [Encrypted]
        public string UserName { get; set; }
        public bool IsActive { get; set; }
        public DateTime? LockedOutTS { get; set; }
        public int LoginFailedAttempts { get; set; }
        public bool MustChangePassword { get; set; }
    }
}
