/*
 * Extends BaseSearchRequest with a required company id. It adds optional filters for
 * StockMovementType, a list of StockMovementStatus values, and a DateTime range given as DateFrom
 * and DateTo.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class StockMovementSearchRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public StockMovementType? MovementType { get; set; }
    public List<StockMovementStatus>? StatutList { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
}
