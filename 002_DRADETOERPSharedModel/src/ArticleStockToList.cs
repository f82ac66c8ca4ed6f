/*
 * Shows one article's stock at one location, putting the article's text fields beside the location
 * name, the quantity held and the quantity awaited.
 */
namespace DRADETO.ERP.Shared.Model;

public class ArticleStockToList
{
    public Int32 ArticleId { get; set; }
    public String? ArticleCaption { get; set; }
    public String? ArticleDescom { get; set; }
    public String? ArticleDescomClear { get; set; }
    public String? ArticleCode { get; set; }
    public Int32 StockLocationId { get; set; }
    public String? StockLocationName { get; set; }
    public Decimal Quantity { get; set; }
    public Decimal QuantityAwaited { get; set; }
    /// <summary>
    /// True only for strictly negative stock: 0 gives false, and QuantityAwaited plays no part.
    /// </summary>
    public Boolean QuantityIsNegative => Quantity < 0;
}
