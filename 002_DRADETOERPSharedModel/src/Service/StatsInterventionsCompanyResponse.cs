/*
 * Wraps a single optional StatInterventionCompanyToList result rather than a list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StatsInterventionsCompanyResponse
{
    public StatInterventionCompanyToList? StatsInterventionsCompany { get; set; }
}
