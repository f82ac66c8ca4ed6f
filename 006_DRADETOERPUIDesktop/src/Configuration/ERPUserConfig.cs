/*
 * Holds user settings; the user name and token carry JsonIgnore and reach JSON only through
 * Encrypted properties, whose getters pass them through Protect on write and whose setters pass
 * them through Unprotect on read.
 */
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using System.Text.Json.Serialization;

namespace DRADETO.ERP.UI.Desktop.Configuration;

public class ERPUserConfig: AppConfigBase
{
    [JsonIgnore]
    public string LastUserName { get; set; } = string.Empty;
    public string EncryptedLastUserName
    {
        get => Protect(LastUserName);
        set => LastUserName = Unprotect(value);
    }
    public bool IsRemembered { get; set; }
    public bool IsDarkMode { get; set; }
    [JsonIgnore]
    public string Token { get; set; } = string.Empty;
    public string EncryptedToken
    {
        get => Protect(Token);
        set => Token = Unprotect(value);
    }

    /// <summary>
    /// Gets or sets the user's preferred company ID.
    /// </summary>
    public int? LastCompanyId { get; set; }
}
