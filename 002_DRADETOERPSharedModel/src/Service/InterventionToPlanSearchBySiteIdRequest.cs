/*
 * Extends BaseSearchRequest with filters for interventions to plan: an optional company, a
 * DateTime range and a list of site ids. It also has plain bool flags for planning state, warning,
 * error, CE cloche and CE paratonnerre, and each of these defaults to false.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionToPlanSearchBySiteIdRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public bool IsPlaned { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool HasInterventionWarning { get; set; }
    public bool HasInterventionError { get; set; }
    public bool HasCECloche { get; set; }
    public bool HasCEParatonnerre { get; set; }
    public List<int>? SitesIdsToSearch { get; set; }
}
