/*
 * Search request for cadrans, optionally restricted to one site by SiteId.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class CadranSearchRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
}
