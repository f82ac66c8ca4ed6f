/*
 * Edits one user account: names, color, directory and login identifiers, lockout and password
 * state, and group memberships per company.
 */
using Fenvanex.Framework.Net.Core.Attributes;
using Fenvanex.Framework.Net.Core.Extensions;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppUserToEdit
    {
        public int? Id { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        /// <summary>
        /// Email, SecurityIdentifier and UserName carry the Encrypted attribute; the names and
        /// color do not.
        /// </summary>
        [Encrypted]
        public string? Email { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so a fresh instance does not hand null to
        /// ToWebColor through PrimaryWebColor.
        /// </summary>
        public string PrimaryHexColor { get; set; } = string.Empty;
        public string? PrimaryWebColor => PrimaryHexColor.ToWebColor();
        [Encrypted]
        public string? SecurityIdentifier { get; set; } //LDAP DN attribute   
        [Encrypted]
        public string? UserName { get; set; } //AppUser.UserName column   
        public bool IsActive { get; set; } = true;
        public DateTime? LockedOutTS { get; set; }
        public int LoginFailedAttempts { get; set; }
        public bool MustChangePassword { get; set; }
        public List<AppUserMembershipToEdit>? UserMemberships { get; set; }
    }
}
