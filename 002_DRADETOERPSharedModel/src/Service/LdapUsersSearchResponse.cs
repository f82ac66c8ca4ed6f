/*
 * A search response whose items are UserLdap entries from the framework's LDAP model.
 */
using Fenvanex.Framework.Net.Core.Model.LDAP;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class LdapUsersSearchResponse : BaseSearchResponse<UserLdap>;
