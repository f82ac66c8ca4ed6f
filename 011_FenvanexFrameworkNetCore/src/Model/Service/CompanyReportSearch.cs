/*
 * Report search by company; the request does not derive from BaseSearchRequest, so it carries no
 * paging or sort fields.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class CompanyReportSearchRequest
    {
        public int? CompanyId { get; set; }
    }
    public class CompanyReportSearchResponse : BaseSearchResponse<Model.DTO.AppCompanyReportToList>
    {
    }
}
