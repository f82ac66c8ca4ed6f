/*
 * Search response that returns ClientToList items for an id-based client search.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientSearchByIdResponse : BaseSearchResponse<ClientToList>
{
}
