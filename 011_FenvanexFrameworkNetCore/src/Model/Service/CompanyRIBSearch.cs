/*
 * Search inputs and result page for bank-account records, optionally filtered by company.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class CompanyRIBSearchRequest : BaseSearchRequest
    {
        public int? CompanyId { get; set; }
    }
    public class CompanyRIBSearchResponse : BaseSearchResponse<Model.DTO.AppCompanyRIBToList>
    {
    }
}
