/*
 * Search response whose result items are typed as ArticleAppFileToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticlesFileSearchResponse : BaseSearchResponse<ArticleAppFileToList>
{
}
