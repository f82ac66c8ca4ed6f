/*
 * Search response whose result items are typed as ClientContactToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientContactSearchResponse : BaseSearchResponse<ClientContactToList>
{
}
