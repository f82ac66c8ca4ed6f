/*
 * Extends BaseSearchRequest with an optional site id filter.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteContactSearchRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
}
