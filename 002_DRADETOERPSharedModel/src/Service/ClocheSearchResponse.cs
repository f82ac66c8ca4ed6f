/*
 * Search response whose result items are typed as ClocheToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClocheSearchResponse : BaseSearchResponse<ClocheToList>
{
}
