/*
 * Extends BaseSearchRequest with the widest set of filters for interventions to plan. It takes an
 * optional company, client and postal code, a DateOnly range, and lists of user ids and site ids.
 * Boolean flags cover planning state, warnings, errors, CE cloche or paratonnerre, and the kind of
 * intervention.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionToPlanSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public bool IsPlaned { get; set; }
    public string? CodePostal { get; set; }
    public DateOnly? StartDate { get; set; } // Start date for the planification
    public DateOnly? EndDate { get; set; } // End date for the planification
    public List<int>? UsersIds { get; set; }
    /// <summary>
    /// These two flags default to true, while every other bool here defaults to false. A new
    /// instance therefore covers both finished and unfinished interventions.
    /// </summary>
    public bool InterventionsTerminees { get; set; } = true;
    public bool InterventionsNonTerminees { get; set; } = true;
    public bool HasInterventionWarning { get; set; }
    public bool HasInterventionError { get; set; }
    public bool HasCECloche { get; set; }
    public bool HasCEParatonnerre { get; set; }
    public bool IsCECloche { get; set; }
    public bool IsCEParatonnerre { get; set; }
    public bool IsDepannage { get; set; }
    public bool IsTravaux { get; set; }
    public List<int>? SitesIdsToSearch { get; set; }
}
