/*
 * Declares LDAP operations: checking a user name and password, fetching one user by SID, and
 * searching users with an optional filter.
 */
using Fenvanex.Framework.Net.Core.Model.Data;
using Fenvanex.Framework.Net.Core.Model.LDAP;
using System.Collections.Generic;

namespace Fenvanex.Framework.Net.WebApi.Core.LDAP
{
    public interface ILdapManager
    {
        LDAPSignInResult AuthenticateUserInLdap(string userName, string password);
        UserLdap GetUserBySid(string sid);
        List<UserLdap> SearchUsersInLdap(string searchFilter = null);
    }
}
