/*
 * Search request for cloches, optionally restricted to one site by SiteId.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClocheSearchRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
}
