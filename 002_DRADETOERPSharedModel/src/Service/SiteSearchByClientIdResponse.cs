/*
 * A search response whose items are SiteToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteSearchByClientIdResponse : BaseSearchResponse<SiteToList>;
