/*
 * Search request that looks clients up by the ids in ClientsIdsToSearch.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientSearchByIdRequest : BaseSearchRequest
{
    public List<int>? ClientsIdsToSearch { get; set; }
}
