/*
 * Exposes user group search, load-for-edit, save and delete endpoints under the usergroup route,
 * and inherits the FenvanexScheme authorization requirement. Each action forwards its input to the
 * data repository and returns the result with 200 OK. Any exception goes to
 * HandleExceptionInController, which logs it and answers 500 with a generic message. Derived
 * controllers supply the concrete user and settings types.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Fenvanex.Framework.Net.Core.Logging;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    [ApiController]
    [Route("usergroup")]
    public abstract class FenvanexUserGroupController<TAuthenticatedUser, TSettings> :
        FenvanexBaseControllerAuthorized<TAuthenticatedUser, TSettings>
        where TAuthenticatedUser : AuthenticatedUserBase
        where TSettings : WebApiSettingsBase, new()

    {
        /// <summary>
        /// Takes no cache manager; the constructor only passes the four shared dependencies to the
        /// base.
        /// </summary>
        protected FenvanexUserGroupController(IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager) : base(logger, settings, dataRepository, tokenManager)
        {
        }

        /// <summary>
        /// The search request body is passed to the repository unchanged, so its result decides the
        /// response content.
        /// </summary>
        [HttpPost("usergroupssearch")]
        public virtual async Task<ActionResult<UserGroupSearchResponse>> UserGroups_Search(UserGroupSearchRequest request)
        {
            try
            {
                var users = await _dataRepository.UserGroups_Search(request);
                return Ok(users);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// userGroupId binds from the query string, following ApiController conventions for simple
        /// types.
        /// </summary>
        [HttpGet("usergroupgetforedit")]
        public virtual async Task<ActionResult<AppUserGroupToEdit>> UserGroup_GetForEdit(int userGroupId)
        {
            try
            {
                var r = await _dataRepository.UserGroup_GetForEdit(userGroupId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// The whole editable group is read from the body, and the int result from the repository
        /// is returned as is.
        /// </summary>
        [HttpPost("usergroupedit")]
        public virtual async Task<ActionResult<int?>> UserGroup_Edit(AppUserGroupToEdit userGroup)
        {
            try
            {
                var r = await _dataRepository.UserGroup_Edit(userGroup);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Only ItemIdToDelete is read from the request, and the repository's DeleteResult is
        /// returned as the body.
        /// </summary>
        [HttpPost("usergroupdelete")]
        public virtual async Task<ActionResult<DeleteResult?>> UserGroup_Delete(DeleteRequest deleteRequest)
        {
            try
            {
                var r = await _dataRepository.UserGroup_Delete(deleteRequest.ItemIdToDelete);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
    }
}
