using Fenvanex.Framework.Net.UI.Core.Messages;
using System.Collections.Generic;

namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

/// <summary>
/// Contract for preparing Outlook drafts on disk and opening them for the user.
/// </summary>
public interface IMailMessageService
{
    /// <summary>
    /// Callers check this before creating or opening a message.
    /// </summary>
    bool IsOutlookInstalled();

    /// <summary>
    /// Cree un message Outlook avec un corps HTML.
    /// </summary>
    string CreateOutlookMailMessage(
        string mailDirectory,
        string subject,
        string bodyHtml,
        IEnumerable<EmailRecipient> recipients,
        IEnumerable<string> attachments);
    /// <summary>
    /// Takes the path returned by CreateOutlookMailMessage.
    /// </summary>
    void OpenMail(string filePath);
}
