/*
 * A search response whose items are SiteObservationToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteObservationSearchResponse : BaseSearchResponse<SiteObservationToList>;
