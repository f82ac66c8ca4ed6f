using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

/// <summary>
/// This is the paged result of invoices.
/// </summary>
public class FactureSearchResponse : BaseSearchResponse<FactureToList>
{
}
