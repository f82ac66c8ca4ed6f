/*
 * Wraps an optional list of PlanningObservationToList items, outside BaseSearchResponse.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class PlanningObservationSearchResponse
{
    public List<PlanningObservationToList>? Observations { get; set; }
}
