/*
 * Describes a receipt against one movement, with a date that defaults to local DateTime.Now. It
 * holds per-line receipts, which start as an empty list rather than null, and a CloseRemaining
 * flag that defaults to false.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StockMovementReceiptRequest
{
    public int MovementId { get; set; }
    public DateTime ReceiptDate { get; set; } = DateTime.Now;
    public List<StockMovementLineReceiptDto> Receipts { get; set; } = [];
    public bool CloseRemaining { get; set; } = false;
}
