namespace Fenvanex.Framework.Net.Core;

///<summary>
///	Definition of some string constants.
///</summary>
public static class Constants
{
    /// <summary>
    /// Claim type names, matched by these exact strings.
    /// </summary>
    public const string CLAIMTYPE_USERID = "UserId";
    public const string CLAIMTYPE_SECURITYIDENTIFIER = "SID";
}
