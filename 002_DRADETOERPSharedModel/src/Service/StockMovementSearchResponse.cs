/*
 * A search response whose items are StockMovementToList entries. Its body is empty.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StockMovementSearchResponse : BaseSearchResponse<StockMovementToList>
{
}
