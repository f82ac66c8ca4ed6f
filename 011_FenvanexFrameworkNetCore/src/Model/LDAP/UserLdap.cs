/*
 * Holds one directory user built from LDAP attribute values, with an optional link to a local user
 * id. The parameterless constructor leaves Name, FirstName and Login empty; the other maps sn,
 * givenName, sAMAccountName, sid, mail and description onto the matching properties.
 */
using Fenvanex.Framework.Net.Core.Extensions;

namespace Fenvanex.Framework.Net.Core.Model.LDAP
{
    public class UserLdap
    {
        public string Name { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string Login { get; set; } = string.Empty;
        public string? Email { get; set; }
        public string? PrimaryHexColor { get; set; }
        /// <summary>
        /// Computed from PrimaryHexColor on each read.
        /// </summary>
        public string? PrimaryWebColor => PrimaryHexColor.ToWebColor();
        public string? Description { get; set; }
        public string? SID { get; set; }
        public int? UserId { get; set; }
        public UserLdap()
        {

        }
        /// <summary>
        /// UserId is not set here and stays null.
        /// </summary>
        public UserLdap(string sn, string givenName, string sAMAccountName, string sid, string mail,
                                                                        string primaryHexColor,
                                                                        string description)
        {
            Name = sn;
            FirstName = givenName;
            Login = sAMAccountName;
            Email = mail;
            PrimaryHexColor = primaryHexColor;
            Description = description;
            SID = sid;
        }
    }
}
