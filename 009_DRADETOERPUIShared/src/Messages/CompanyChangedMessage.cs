using Fenvanex.Framework.Net.Core.Model.DTO;

namespace DRADETO.ERP.UI.Shared.Messages
{
    /// <summary>
    /// Envoyé par ERPAccountStore quand la société courante change.
    /// </summary>
    public record CompanyChangedMessage(AppCompanyToList Company);
}
