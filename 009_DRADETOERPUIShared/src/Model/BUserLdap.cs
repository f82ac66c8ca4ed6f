/*
 * Adds an LDAP user label joining first name, name and login, which ToString also returns.
 */
using Fenvanex.Framework.Net.Core.Model.LDAP;

namespace DRADETO.ERP.UI.Shared.Model;

public class BUserLdap : UserLdap
{
    public string DisplayName => $"{FirstName} {Name} ({Login})";

    public override string ToString() => DisplayName;
}
