/*
 * A search response whose items are SiteToList entries, built on BaseSearchResponse.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteSearchResponse : BaseSearchResponse<SiteToList>;
