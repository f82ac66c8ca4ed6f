/*
 * Search response whose result items are typed as CadranToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class CadranSearchResponse : BaseSearchResponse<CadranToList>
{
}
