/*
 * Wraps a single optional StatFacturationToList result rather than a list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StatsFacturationResponse
{
    public StatFacturationToList? StatsFacturation { get; set; }
}
