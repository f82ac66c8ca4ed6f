/*
 * Extends BaseSearchRequest with an optional site id and a radius in km.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteGetNearbyFromSiteRequest : BaseSearchRequest
{
    public int? SiteId { get; set; }
    public double? RadiusInKm { get; set; }
}
