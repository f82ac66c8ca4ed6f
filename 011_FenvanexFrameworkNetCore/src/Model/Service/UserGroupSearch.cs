/*
 * User group search with only the base filters, and its result page.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class UserGroupSearchRequest : BaseSearchRequest
    {
    }
    public class UserGroupSearchResponse : BaseSearchResponse<Model.DTO.AppUserGroupToList>
    {
    }
}
