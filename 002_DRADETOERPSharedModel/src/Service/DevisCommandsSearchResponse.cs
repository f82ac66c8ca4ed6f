/*
 * Search response whose result items are typed as DevisCommandToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class DevisCommandsSearchResponse : BaseSearchResponse<DevisCommandToList>
{
}
