/*
 * Company search with an optional user id filter, and its page of company rows.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class CompanySearchRequest : BaseSearchRequest
    {
        public int? AppUserId { get; set; }
    }
    public class CompanySearchResponse : BaseSearchResponse<Model.DTO.AppCompanyToList>
    {
    }
}
