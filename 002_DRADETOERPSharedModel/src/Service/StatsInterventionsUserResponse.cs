/*
 * Wraps a single optional StatInterventionUserToList result rather than a list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsUserResponse
{
    public StatInterventionUserToList? StatsInterventionsUser { get; set; }
}
