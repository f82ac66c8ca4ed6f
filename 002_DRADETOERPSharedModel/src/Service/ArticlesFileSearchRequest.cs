/*
 * Search request for the files attached to the articles listed in ArticlesIds.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticlesFileSearchRequest : BaseSearchRequest
{
    public List<int>? ArticlesIds { get; set; }
}
