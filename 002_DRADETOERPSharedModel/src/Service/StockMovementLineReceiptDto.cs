/*
 * Pairs a movement line id with the decimal quantity received for that line.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class StockMovementLineReceiptDto
{
    public int LineId { get; set; }
    public decimal QuantityReceived { get; set; }
}
