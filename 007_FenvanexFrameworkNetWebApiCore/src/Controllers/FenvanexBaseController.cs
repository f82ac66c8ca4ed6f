/*
 * Provides abstract API controller bases that hold the logger, settings, data repository and token
 * manager, which derived controllers pass in through their constructors. The first base turns an
 * exception into a logged 500 response with a fixed message. The second base adds the
 * FenvanexScheme authorization requirement to every action. It also reads the caller's numeric id
 * from the UserId claim.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Fenvanex.Framework.Net.Core.Logging;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    [ApiController]
    public abstract class FenvanexBaseController<TAuthenticatedUser, TSettings> : ControllerBase
        where TAuthenticatedUser : AuthenticatedUserBase
        where TSettings : WebApiSettingsBase, new()
    {
        protected readonly IAppLogger _logger;
        protected readonly TSettings _settings;
        protected readonly IDbAppRepositoryBase<TAuthenticatedUser> _dataRepository;
        protected readonly ITokenManager<TSettings, TAuthenticatedUser> _tokenManager;

        protected FenvanexBaseController(IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager
            )
        {
            _logger = logger;
            // The settings value is read once, at construction. IOptionsSnapshot is resolved per
            // request scope, so each request sees the values that were current when its scope
            // began.
            _settings = settings.Value;
            _dataRepository = dataRepository;
            _tokenManager = tokenManager;
        }

        protected virtual ActionResult HandleExceptionInController(Exception ex)
        {
            // The full exception is logged, but the client only gets a generic message, so
            // exception details stay out of the response body.
            _logger.Error(ex, ex.Message);
            return StatusCode(StatusCodes.Status500InternalServerError,
                new
                {
                    Message = "An internal server error occurred."
                });
        }

    }

    [Authorize(AuthenticationSchemes = "FenvanexScheme")]
    public abstract class FenvanexBaseControllerAuthorized<TAuthenticatedUser, TSettings> : FenvanexBaseController<TAuthenticatedUser, TSettings>
        where TAuthenticatedUser : AuthenticatedUserBase
        where TSettings : WebApiSettingsBase, new()
    {
        protected FenvanexBaseControllerAuthorized(IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager
            ) : base(logger, settings, dataRepository, tokenManager)
        {
        }

        /// <summary>
        /// Reads the UserId claim from the authenticated principal. For example, a claim value of
        /// "42" yields 42, while a missing claim or a value of "abc" yields 0. The int return type
        /// means the result is never null.
        /// </summary>
        protected int GetCurrentUserId()
        {
            var userId = User.FindFirst("UserId")?.Value;
            return int.TryParse(userId, out int uid) ? uid : 0; // Returns 0 if invalid or not found
        }
    }
}
