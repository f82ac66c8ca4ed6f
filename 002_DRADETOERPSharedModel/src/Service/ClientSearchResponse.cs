/*
 * Search response that returns ClientToList items for the general client search.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientSearchResponse : BaseSearchResponse<ClientToList>
{
}
