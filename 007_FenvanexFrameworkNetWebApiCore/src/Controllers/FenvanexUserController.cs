/*
 * Exposes user administration endpoints under the usercontroller route, and every action inherits
 * the FenvanexScheme authorization requirement. Most actions pass their arguments straight to the
 * data repository and return its result with 200 OK; an exception from that call goes to
 * HandleExceptionInController, which produces a logged 500 response. The two password endpoints
 * first need a cached key. The request names an RSA public key string, and the private key XML
 * cached under it is fetched and removed. The encrypted password fields are decrypted with that
 * key before they reach the repository. A missing key string gives 400, and a key with no cache
 * entry gives 410.
 */
using System.Security.Claims;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Cache;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    [ApiController]
    [Route("usercontroller")]
    public abstract class FenvanexUserController<TAuthenticatedUser, TSettings> :
        FenvanexBaseControllerAuthorized<TAuthenticatedUser, TSettings>
        where TAuthenticatedUser : AuthenticatedUserBase
        where TSettings : WebApiSettingsBase, new()

    {
       /// <summary>
       /// The password endpoints use this to look up, and then discard, the private key XML stored
       /// under a client's public key string.
       /// </summary>
       protected readonly ICacheManager _cacheManager;
        protected FenvanexUserController(IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager,
            ICacheManager cacheManager) : base(logger, settings, dataRepository, tokenManager)
        {
            _cacheManager = cacheManager;
        }

        /// <summary>
        /// The search request body goes to the repository unchanged, and whatever the repository
        /// returns becomes the body of the 200 response.
        /// </summary>
        [HttpPost("userssearch")]
        public virtual async Task<ActionResult<UserSearchResponse>> Users_Search(UserSearchRequest request)
        {
            try
            {
                var users = await _dataRepository.Users_Search(request);
                return Ok(users);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Both rights endpoints bind userId and companyId from the query string, as ApiController
        /// does for simple types. This one returns all rights values as a list, while
        /// User_GetRights returns a single nullable value.
        /// </summary>
        [HttpGet("usergetallrights")]
        public virtual async Task<ActionResult<List<long>>> User_GetAllRights(int userId, int companyId)
        {
            try
            {
                var r = await _dataRepository.User_GetAllRights(userId, companyId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpGet("usergetrights")]
        public virtual async Task<ActionResult<long?>> User_GetRights(int userId, int companyId)
        {
            try
            {
                var r = await _dataRepository.User_GetRights(userId, companyId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        /// <summary>
        /// userId comes from the query string, and the result is the editable form of that user as
        /// the repository builds it.
        /// </summary>
        [HttpGet("usergetforedit")]
        public virtual async Task<ActionResult<AppUserToEdit>> User_GetForEdit(int userId)
        {
            try
            {
                var r = await _dataRepository.User_GetForEdit(userId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// The whole editable user is read from the body, and the int result from the repository is
        /// returned unchanged.
        /// </summary>
        [HttpPost("useredit")]
        public virtual async Task<ActionResult<int?>> User_Edit(AppUserToEdit user)
        {
            try
            {
                var r = await _dataRepository.User_Edit(user);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Only ItemIdToDelete is read from the request, and the repository's DeleteResult becomes
        /// the response body.
        /// </summary>
        [HttpPost("userdelete")]
        public virtual async Task<ActionResult<DeleteResult?>> User_Delete(DeleteRequest deleteRequest)
        {
            try
            {
                var r = await _dataRepository.User_Delete(deleteRequest.ItemIdToDelete);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Although this is a POST, the three ids bind from the query string and not from the body,
        /// following ApiController conventions for simple types.
        /// </summary>
        [HttpPost("useraddmembership")]
        public virtual async Task<ActionResult<bool?>> User_AddMembership(int companyId, int userGroupId, int userId)
        {
            try
            {
                var r = await _dataRepository.User_AddMembership(companyId, userGroupId, userId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Takes the same query-string ids as User_AddMembership and asks the repository to remove
        /// that membership.
        /// </summary>
        [HttpPost("userremovemembership")]
        public virtual async Task<ActionResult<bool?>> User_RemoveMembership(int companyId, int userGroupId, int userId)
        {
            try
            {
                var r = await _dataRepository.User_RemoveMembership(companyId, userGroupId, userId);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("currentusercompaniessearch")]
        public virtual async Task<ActionResult<CompanySearchResponse>> CurrentUser_GetCompanies(UserSearchRequest request)

        {
            try
            {
                // The company search carries only the caller's id, which is read from the UserId
                // claim.
                CompanySearchRequest companySearchRequest = new() { AppUserId = GetCurrentUserId() };
                var users = await _dataRepository.Companies_Search(companySearchRequest);
                return Ok(users);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("resetpasswordforuser")]
        public virtual async Task<ActionResult> AdminResetPassword([FromBody] ResetPasswordRequest request)
        {
            int? currentUserId = GetCurrentUserId();
            if (currentUserId is null) return Unauthorized();

            if (string.IsNullOrWhiteSpace(request.RsaXmlPublicKey))
            {
                _logger.Warn("Tentative d'authentification sans clé RSA (potential bypass attempt).");
                return BadRequest(new { message = "La clé d'authentification est obligatoire !" });
            }

            // Fetches the private key XML cached under the public key string. An empty or missing
            // entry stops the request with 410 Gone before anything is decrypted.
            var privateKeyXml = _cacheManager.Get<string>(request.RsaXmlPublicKey);

            if (string.IsNullOrWhiteSpace(privateKeyXml))
            {
                _logger.Warn("Clé RSA expirée ou inconnue : " + request.RsaXmlPublicKey);
                return StatusCode(StatusCodes.Status410Gone,
                    new { message = "Clé RSA expirée ou inconnue !" });
            }

            // The entry is removed before decryption, so a later request that reuses the same
            // public key finds nothing and gets 410.
            _cacheManager.Remove(request.RsaXmlPublicKey);

            // The RSA object built from the private key XML is disposed through the using
            // declaration when the method returns.
            using var rsa = RSAHelper.BuildFromXmlString(privateKeyXml);

            // An empty TempPassword reaches the repository as null. Decryption runs before the try
            // block, so an exception thrown here is not passed to HandleExceptionInController.
            string? password = !string.IsNullOrEmpty(request.TempPassword) ? RSAHelper.Decrypt<string>(rsa, request.TempPassword) : null;

            try
            {
                // request.UserId names the account whose password is reset. The repository
                // receives either the decrypted password or null.
                var r = await _dataRepository.ForcePasswordResetAsync(request.UserId, password);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("currentuserupdatepassword")]
        public virtual async Task<ActionResult<bool>> CurrentUser_UpdatePassword(UpdatePasswordRequest request)
        {
            int? userId = GetCurrentUserId();
            if (userId is null)
            {
                return Unauthorized();
            }

            // 1. Vérifier la présence de la clé de session dans la requête
            if (string.IsNullOrWhiteSpace(request.RsaXmlPublicKey))
            {
                _logger.Warn("Tentative d'authentification sans clé RSA (potential bypass attempt).");
                return BadRequest(new { message = "La clé d'authentification est obligatoire !" });
            }

            // 2. Récupérer la clé privée du cache (Consommation Stricte / Anti-Replay)
            // On utilise le cache pour stocker la clé privée XML associée à la clé publique
            var privateKeyXml = _cacheManager.Get<string>(request.RsaXmlPublicKey);

            if (string.IsNullOrWhiteSpace(privateKeyXml))
            {
                _logger.Warn("Clé RSA expirée ou inconnue : " + request.RsaXmlPublicKey);
                return StatusCode(StatusCodes.Status410Gone,
                    new { message = "Clé RSA expirée ou inconnue !" });
            }

            // 3. Consommer immédiatement la clé (Protection Anti-Replay Attack)
            _cacheManager.Remove(request.RsaXmlPublicKey);

            // 4. Déchiffrement des mots de passe
            using var rsa = RSAHelper.BuildFromXmlString(privateKeyXml);

            // Both fields are decrypted with the same private key. A field left empty is not
            // decrypted and reaches the repository as null.
            string? oldPassword = !string.IsNullOrEmpty(request.OldPassword) ? RSAHelper.Decrypt<string>(rsa, request.OldPassword) : null;
            string? newPassword = !string.IsNullOrEmpty(request.NewPassword) ? RSAHelper.Decrypt<string>(rsa, request.NewPassword) : null;

            try
            {
                // The account that changes is always the caller's own, taken from the UserId claim
                // and never from an id in the request body.
                var r = await _dataRepository.UpdatePasswordForUserAsync(userId.Value, oldPassword, newPassword);
                return Ok(r);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
    }
}
