/*
 * A search response whose items are ReglementToList entries. Its body is empty.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ReglementSearchResponse : BaseSearchResponse<ReglementToList>
{
}
