/*
 * Extends BaseSearchRequest with intervention filters for company, client, site, postal code, a
 * DateTime range, a list of user ids and a list of InterventionEtatPlanification values. Every
 * filter is nullable, so a caller can leave any of them unset.
 */
using static DRADETO.ERP.Shared.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public int? SiteId { get; set; }
    public string? CodePostal { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public List<int>? UsersIds { get; set; }
	public List<InterventionEtatPlanification>? EtatsPlanificationFilter { get; set; }
}
