/*
 * One line of a stock movement: the article with its caption and code, the ordered and received
 * quantities, and optional links to a Devis line or a Facture line.
 */
namespace DRADETO.ERP.Shared.Model;

public class StockMovementLineToEdit
{
    public Int32? Id { get; set; }
    public Int32 StockMovementId { get; set; }
    public Int32 ArticleId { get; set; }
    public String? ArticleCaption { get; set; }
    public String? ArticleCode { get; set; }
    /// <summary>
    /// Both quantities default to 0 and are independent; nothing here limits the received quantity
    /// against the ordered one.
    /// </summary>
    public Decimal QuantityOrdered { get; set; }
    public Decimal QuantityReceived { get; set; }
    public Int32? DevisLigneId { get; set; }
    public Int32? FactureLigneId { get; set; }
    public StockMovementLineToEdit() { }
}
