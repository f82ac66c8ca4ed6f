/*
 * Edit model for a stock movement header and its lines: type and status enums, optional source and
 * destination locations, the creating user, a reference and a description.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model;

public class StockMovementToEdit
{
    public Int32? Id { get; set; }
    public Int32 CompanyId { get; set; }
    public StockMovementType MovementType { get; set; }
    public StockMovementStatus Status { get; set; }
    public Int32? SourceLocationId { get; set; }
    public Int32? DestinationLocationId { get; set; }
    public DateTime? MovementDate { get; set; }
    public Int32? CreatedByUserId { get; set; }
    public String? CreatedByUserName { get; set; }
    public String? Reference { get; set; }
    /// <summary>
    /// Set from the local DateTime.Now when the instance is built, not when it is saved, while
    /// MovementDate stays null until it is assigned.
    /// </summary>
    public DateTime ReferenceDate { get; set; } = DateTime.Now;
    public String? Description { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new movement's Lines is never null.
    /// </summary>
    public List<StockMovementLineToEdit> Lines { get; set; } = new List<StockMovementLineToEdit>();
    public StockMovementToEdit() { }
}
