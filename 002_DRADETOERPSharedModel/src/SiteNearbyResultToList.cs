/*
 * Adds distances to a site row; DistanceKm prefers the site distance over the client's.
 */
namespace DRADETO.ERP.Shared.Model;

public class SiteNearbyResultToList:SiteToList
{
    public double? Site_DistanceKm { get; set; }
    public double? Client_DistanceKm { get; set; }
    public double? DistanceKm => Site_DistanceKm ?? Client_DistanceKm;
}
