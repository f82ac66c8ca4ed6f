namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions
{
    /// <summary>
    /// Paire Email/DisplayName.
    /// </summary>
    public record EmailRecipient(string Email, string DisplayName);
}
