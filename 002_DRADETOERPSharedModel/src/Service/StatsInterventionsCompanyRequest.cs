/*
 * Extends BaseSearchRequest with a required, non-nullable company id.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsCompanyRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
}
