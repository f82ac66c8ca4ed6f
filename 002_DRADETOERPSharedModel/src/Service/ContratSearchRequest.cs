/*
 * Contract search request with optional site and client filters.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ContratSearchRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
    public int? ClientId { get; set; }
}
