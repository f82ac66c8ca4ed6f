/*
 * Search response whose result items are typed as ArticleToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticleSearchResponse : BaseSearchResponse<ArticleToList>
{
}
