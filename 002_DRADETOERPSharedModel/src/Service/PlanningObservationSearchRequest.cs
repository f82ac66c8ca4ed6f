/*
 * A plain request, not a BaseSearchRequest, with a required company id and a DateOnly range.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class PlanningObservationSearchRequest
{
    public int CompanyId { get; set; }
    public DateOnly StartDate { get; set; }
    public DateOnly EndDate { get; set; }
}
