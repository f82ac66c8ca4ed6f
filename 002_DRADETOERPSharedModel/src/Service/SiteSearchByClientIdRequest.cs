/*
 * Extends BaseSearchRequest with an optional client id filter.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteSearchByClientIdRequest : BaseSearchRequest
{
    public int? ClientId { get; set; }
}
