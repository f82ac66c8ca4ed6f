/*
 * Search response whose result items are typed as ContratToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ContratSearchResponse : BaseSearchResponse<ContratToList>
{
}
