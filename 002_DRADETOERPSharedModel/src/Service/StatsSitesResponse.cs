/*
 * Wraps a single optional StatSiteToList result rather than a list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StatsSitesResponse
{
    public StatSiteToList? StatsSites { get; set; }
}
