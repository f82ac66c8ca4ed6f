/*
 * Extends BaseSearchRequest with an optional list of site ids to look up.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SiteSearchByIdRequest : BaseSearchRequest
{
    public List<int>? SitesIdsToSearch { get; set; }
}
