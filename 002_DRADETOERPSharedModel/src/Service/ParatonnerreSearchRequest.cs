/*
 * Extends BaseSearchRequest with an optional site id filter.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ParatonnerreSearchRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
}
