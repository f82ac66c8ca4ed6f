/*
 * Wraps a single optional StatInterventionToList result rather than a list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsResponse
{
    public StatInterventionToList? StatsInterventions { get; set; }
}
