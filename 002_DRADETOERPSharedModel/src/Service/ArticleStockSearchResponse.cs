/*
 * Search response whose result items are typed as ArticleStockToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticleStockSearchResponse : BaseSearchResponse<ArticleStockToList>
{
}
