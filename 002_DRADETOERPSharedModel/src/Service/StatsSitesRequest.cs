/*
 * Extends BaseSearchRequest with a required, non-nullable company id.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StatsSitesRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
}
