/*
 * Extends BaseSearchRequest with a company id and a user id, both non-nullable.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public int UserId { get; set; }
}
