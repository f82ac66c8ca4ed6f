/*
 * Search request for articles that narrows the inherited BaseSearchRequest criteria by company, by
 * one article family or by a set of families.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticleSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ArticleFamilyId { get; set; }
    
    public int[]? ArticleFamilyIds { get; set; }
}
