/*
 * Stock search criteria for one company, with optional location, alert-only and article family
 * filters; CompanyId is non-nullable and reads 0 when unset.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticleStockSearchRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public int? StockLocationId { get; set; }
    public bool OnlyAlerts { get; set; }

    public int[]? ArticleFamilyIds { get; set; }
}
