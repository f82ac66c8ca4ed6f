/*
 * Extends BaseSearchRequest with an optional centre point given as latitude and longitude, a
 * radius in km and a company id. It also has five nullable category filters and an unplanned-only
 * switch that defaults to false.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteGetNearbyFromCoordinatesRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? RadiusInKm { get; set; }
    public bool? FilterInterventionsCloches { get; set; }
    public bool? FilterInterventionsParatonnerres { get; set; }
    public bool? FilterDepannages { get; set; }
    public bool? FilterTravaux { get; set; }
    public bool? FilterAutres { get; set; }
    public bool UnplannedInterventionsOnly { get; set; } = false;
    /// <summary>
    /// True as soon as any of the five category filters holds a value, even false. For example,
    /// setting only FilterTravaux to false still makes HasFilter true.
    /// </summary>
    public bool HasFilter => FilterInterventionsCloches.HasValue || FilterInterventionsParatonnerres.HasValue || FilterDepannages.HasValue || FilterTravaux.HasValue || FilterAutres.HasValue;
}
