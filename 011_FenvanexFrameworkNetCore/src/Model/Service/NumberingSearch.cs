/*
 * Numbering-rule search filtered by optional document type and company, with its page of numbering
 * rows.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class NumberingSearchRequest : BaseSearchRequest
    {
        public short? DocumentType { get; set; }
        public int? CompanyId { get; set; }
    }

    public class NumberingSearchResponse : BaseSearchResponse<Model.DTO.AppNumberingToList>
    {
    }

}
