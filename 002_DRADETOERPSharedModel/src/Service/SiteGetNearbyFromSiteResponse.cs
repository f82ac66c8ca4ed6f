/*
 * A search response of SiteNearbyResultToList items, the same as for coordinate searches.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteGetNearbyFromSiteResponse : BaseSearchResponse<SiteNearbyResultToList>;
