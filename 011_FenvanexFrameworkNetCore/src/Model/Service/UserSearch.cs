/*
 * User search, optionally limited to one company, and its page of user rows.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class UserSearchRequest : BaseSearchRequest
    {
        public int? CompanyId { get; set; }
    }
    public class UserSearchResponse : BaseSearchResponse<Model.DTO.AppUserToList>
    {
    }

}
