/*
 * A search response whose items are SiteContactToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteContactSearchResponse : BaseSearchResponse<SiteContactToList>;
