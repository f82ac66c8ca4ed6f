/*
 * Extends BaseSearchRequest with a required company id and an optional list of user ids.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsUserRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public List<int>? UsersIds { get; set; }
}
