/*
 * A search response of StockLocationToList items. One constructor takes no arguments, and the
 * other hands a given list to the base constructor.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class StockLocationSearchResponse : BaseSearchResponse<StockLocationToList>
{
	public StockLocationSearchResponse() { }
	public StockLocationSearchResponse(List<StockLocationToList> items) : base(items) { }
}
