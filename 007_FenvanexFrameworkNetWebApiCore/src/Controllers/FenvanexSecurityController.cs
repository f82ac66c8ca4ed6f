/*
 * Handles sign-in and refresh-token handling over an RSA handshake. A client first calls getrsakey
 * and gets a fresh public key. The matching private key is cached for 60 seconds under that
 * public-key string. Authenticate looks up and removes that entry, decrypts the credentials and
 * checks them against the application store, falling back to LDAP. On success it issues a JWT and
 * a stored refresh token that is also set as a cookie. Audit entries are collected in a list and
 * saved only when a response is decided. Tokenrefresh rotates the refresh token, and tokenrevoke
 * marks it revoked and clears the cookie.
 */
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Data;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Cache;
using Fenvanex.Framework.Net.WebApi.Core.LDAP;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System.Security.Cryptography;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    /// <summary>
    /// Anonymous because these endpoints are how a caller obtains credentials; it also derives from
    /// the non-authorized base controller.
    /// </summary>
    [AllowAnonymous]
    [Route("security")]
    public abstract class FenvanexSecurityController<TAuthenticatedUser, TSettings> :
        FenvanexBaseController<TAuthenticatedUser, TSettings>
        where TAuthenticatedUser : AuthenticatedUserBase, new() where TSettings : WebApiSettingsBase, new()
    {
        /// <summary>
        /// Consulted only in Authenticate, as a fallback when the application store rejects a user
        /// name and password.
        /// </summary>
        protected readonly ILdapManager _ldapManager;
        /// <summary>
        /// Holds private keys keyed by their public-key string, which lets authenticate find the
        /// key pair a client was given.
        /// </summary>
        protected readonly ICacheManager _cacheManager;
        public FenvanexSecurityController(IAppLogger logger, IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository, ITokenManager<TSettings, TAuthenticatedUser> tokenManager,
            ILdapManager ldapManager, ICacheManager cacheManager)
            : base(logger, settings, dataRepository, tokenManager)
        {
            _ldapManager = ldapManager;
            _cacheManager = cacheManager;
        }

        [HttpGet("getrsakey")]
        [Produces("application/json")] // le client lit la clé par GetFromJsonAsync<string>
        public virtual ActionResult<string> GetRsaKey()
        {
            try
            {
                // A 2048-bit pair is created on every call. The public key string is both the
                // response body and the cache key.
                RSAHelper.CreateNewKeys(out string publicKey, out string privateKey, 2048);
                if (string.IsNullOrEmpty(publicKey))
                    return StatusCode(500, "Erreur lors de la génération des clés de chiffrement !");
                // The 60-second lifetime means a client that waits longer before authenticating
                // gets 410 Gone and must request a new key.
                _cacheManager.Add(publicKey, privateKey, TimeSpan.FromSeconds(60));
                _logger.Info("New RSA key was added to cache !");
                return Ok(publicKey);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Échec critique du handshake RSA.");
                return StatusCode(500, "Erreur interne de sécurité.");
            }
        }

        [HttpPost("authenticate")]
        public virtual async Task<ActionResult<AuthenticateResponse<TAuthenticatedUser>>> Authenticate([FromBody] AuthenticateRequest req)
        {
            List<AuditTrail> auditTrailsToSave = [];

            // This must be the exact string returned by getrsakey, since it is used verbatim as
            // the cache key.
            if (string.IsNullOrWhiteSpace(req.RsaXmlPublicKey))
            {
                _logger.Warn("Tentative d'authentification sans clé RSA (potential bypass attempt).");
                return BadRequest(new ErrorMessage("La clé d'authentification est obligatoire !"));
            }

            var privateKeyXml = _cacheManager.Get<string>(req.RsaXmlPublicKey);
            if (string.IsNullOrWhiteSpace(privateKeyXml))
            {
                _logger.Warn($"Clé RSA expirée ou inconnue : {req.RsaXmlPublicKey}");
                return StatusCode(StatusCodes.Status410Gone, new ErrorMessage("Clé RSA expirée ou inconnue !"));
            }

            // Removed before decryption, so each key pair serves one attempt only, even if
            // decryption or sign-in then fails.
            _cacheManager.Remove(req.RsaXmlPublicKey);
            // Disposed in the finally block below, which covers every return from here on.
            RSA rsa = RSAHelper.BuildFromXmlString(privateKeyXml);

            try
            {
                try
                {
                    // Only non-empty fields are decrypted, and empty ones become null. A failure
                    // on any one field rejects the whole request with 400.
                    req.SecurityIdentifier = !string.IsNullOrEmpty(req.SecurityIdentifier) ? RSAHelper.Decrypt<string>(rsa, req.SecurityIdentifier) : null;
                    req.UserName = !string.IsNullOrEmpty(req.UserName) ? RSAHelper.Decrypt<string>(rsa, req.UserName) : null;
                    req.Password = !string.IsNullOrEmpty(req.Password) ? RSAHelper.Decrypt<string>(rsa, req.Password) : null;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Échec du déchiffrement RSA. Données suspectes.");
                    return BadRequest(new ErrorMessage("Données chiffrées non valides !"));
                }

                // The caller needs either a SID or both a user name and a password. Otherwise the
                // request gets 401 before any repository call.
                if (string.IsNullOrWhiteSpace(req.SecurityIdentifier))
                    if (string.IsNullOrWhiteSpace(req.UserName) || string.IsNullOrWhiteSpace(req.Password))
                        return Unauthorized();

                AppSignInResult? signInResult = null;

                // A SID takes precedence, and any user name and password sent alongside it are
                // ignored.
                if (!string.IsNullOrEmpty(req.SecurityIdentifier))
                {
                    _logger.Info("Tentative de connexion SSO pour le SID : " + req.SecurityIdentifier);
                    signInResult = await _dataRepository.AuthenticateLDAPUserAsync(req.SecurityIdentifier);
                }
                else if (!string.IsNullOrEmpty(req.UserName) && !string.IsNullOrEmpty(req.Password))
                {
                    // A null result, IncorrectPassword or UnknonwUser triggers the LDAP fallback.
                    // Any other status, such as UserLocked, stands as returned.
                    signInResult = await _dataRepository.AuthenticateApplicationUserAsync(req.UserName, req.Password);

                    if (signInResult == null || signInResult.Status == AuthenticationStatus.IncorrectPassword || signInResult.Status == AuthenticationStatus.UnknonwUser)
                    {
                        LDAPSignInResult? ldapResult = _ldapManager.AuthenticateUserInLdap(req.UserName, req.Password);

                        // The LDAP result is used only when it carries a SID. Otherwise
                        // signInResult keeps the application store's answer.
                        if (ldapResult != null && !string.IsNullOrWhiteSpace(ldapResult.UserSID))
                        {
                            if (ldapResult.Status == AuthenticationStatus.Success)
                                signInResult = await _dataRepository.AuthenticateLDAPUserAsync(ldapResult.UserSID);
                            else if (ldapResult.Status == AuthenticationStatus.IncorrectPassword)
                            {
                                // A wrong LDAP password still looks up the account by SID so the
                                // failure can be counted against a known UserId. The status is
                                // then forced to IncorrectPassword unless the account is unknown
                                // or locked. For example, a Success from this lookup becomes
                                // IncorrectPassword.
                                signInResult = await _dataRepository.AuthenticateLDAPUserAsync(ldapResult.UserSID);
                                if (signInResult != null && signInResult.Status != AuthenticationStatus.UnknonwUser && signInResult.Status != AuthenticationStatus.UserLocked)
                                    signInResult.Status = AuthenticationStatus.IncorrectPassword;
                            }
                        }
                    }
                }

                if (signInResult != null && signInResult is AppSignInResult authResult)
                {
                    if (authResult.Status == AuthenticationStatus.UserLocked)
                    {
                        // A locked account gets 401 with a message, and no audit entry is written.
                        return StatusCode(StatusCodes.Status401Unauthorized, "Le compte utilisateur est bloqué. Contactez l'administrateur de votre système.");
                    }
                    else
                    {
                        // Failures are counted only when a UserId is known. An IncorrectPassword
                        // without one ends at the final 401 with no audit entry.
                        if (authResult.Status == AuthenticationStatus.IncorrectPassword && authResult.UserId != null)
                        {
                            await HandleFailedAttemptAsync((int)authResult.UserId, req.UserName!, auditTrailsToSave);
                            await SaveAuditTrailsAsync(auditTrailsToSave);
                            return Unauthorized();
                        }

                        // PasswordChangeRequired still signs the user in, and the status is
                        // returned so the client can prompt for a new password.
                        if (authResult.Status == AuthenticationStatus.Success || authResult.Status == AuthenticationStatus.PasswordChangeRequired)
                        {
                            if (authResult.UserId != null)
                            {
                                AuthenticateResponse<TAuthenticatedUser>? response = await HandleSuccessfulLoginAsync((int)authResult.UserId, req.UserName!, authResult.Status, auditTrailsToSave);

                                // A null response means the user details or the refresh token
                                // could not be produced. It falls through to 401, and the
                                // collected audits are discarded.
                                if (response != null)
                                {
                                    await SaveAuditTrailsAsync(auditTrailsToSave);
                                    return Ok(response);
                                }
                            }
                        }
                    }
                }

                return Unauthorized();
            }
            finally
            {
                rsa?.Dispose();
            }
        }

        /// <summary>
        /// Works in a fixed order: load the user, create the JWT, then create the refresh token.
        /// Only when a refresh token with a value exists does it store the token, reset failed
        /// attempts, set the cookie and record audits. Otherwise it returns null and the JWT is
        /// discarded.
        /// </summary>
        private async Task<AuthenticateResponse<TAuthenticatedUser>?> HandleSuccessfulLoginAsync(int userId, string userName, AuthenticationStatus status, List<AuditTrail> audits)
        {
            TAuthenticatedUser? user = await _dataRepository.GetAuthenticatedUserDetailsAsync(userId);
            if (user == null) return null;

            string jwtToken = await _tokenManager.NewTokenAsync(user);
            string? ipAddress = TryGetIpAddressFromRequestHeader();
            RefreshToken? refreshToken = await _tokenManager.NewRefreshTokenAsync(ipAddress);

            if (refreshToken != null && !string.IsNullOrEmpty(refreshToken.Token))
            {
                refreshToken.UserId = user.Id;
                refreshToken.CreatedByIp = ipAddress ?? "0.0.0.0";
                await _dataRepository.TokenAddAsync(refreshToken);

                await _dataRepository.UserResetFailedAttempsAsync(userId);
                SetTokenCookie(refreshToken.Token);

                audits.Add(new AuditTrail(user.Id, AuditTrail.EventCategory.Authenticate, "Authenticate.Success", null, null, eventSummary: $"Authentification réussie pour l'utilisateur '{userName}'"));
                // A second audit entry is added on top of the success entry, so this status
                // produces two entries.
                if (status == AuthenticationStatus.PasswordChangeRequired)
                    audits.Add(new AuditTrail(user.Id, AuditTrail.EventCategory.Authenticate, "Authenticate.PasswordChangeRequired", null, null, eventSummary: $"L'utilisateur '{userName}' doit changer son mot de passe à la prochaine connexion !"));


                return new AuthenticateResponse<TAuthenticatedUser>
                {
                    Status = status,
                    AuthenticatedUser = user,
                    Token = jwtToken,
                    RefreshToken = refreshToken.Token
                };
            }

            _logger.Error(null, $"Échec de génération du Refresh Token pour {userName}");
            return null;
        }

        /// <summary>
        /// Adds a Failed entry, then increments the stored counter and locks the account once the
        /// count reaches MaxFailedLoginAttempts. For example, with a limit of 5, failures 1 to 4
        /// only add audits. The fifth locks the account and adds a Blocked entry with category
        /// Edit.
        /// </summary>
        private async Task HandleFailedAttemptAsync(int userId, string userName, List<AuditTrail> audits)
        {
            audits.Add(new AuditTrail(userId, AuditTrail.EventCategory.Authenticate, "Authenticate.Failed", null, null, eventSummary: $"Echec de l'authentification pour l'utilisateur '{userName}'"));

            int attempts = await _dataRepository.UserIncreaseLoginFailedAttemptsAsync(userId);
            if (attempts >= _settings.MaxFailedLoginAttempts)
            {
                await _dataRepository.UserLockoutAsync(userId);
                audits.Add(new AuditTrail(userId, AuditTrail.EventCategory.Edit, "Authenticate.Blocked", null, null, eventSummary: $"Blocage de l'utilisateur '{userName}'"));
            }
        }

        /// <summary>
        /// Saves the entries one call at a time, in list order.
        /// </summary>
        protected virtual async Task SaveAuditTrailsAsync(List<AuditTrail> audits)
        {
            foreach (AuditTrail audit in audits)
                await _dataRepository.AuditTrailAddAsync(audit);
        }

        /// <summary>
        /// Takes the first entry of X-Forwarded-For, so a header "a, b" yields "a". It falls back
        /// to the connection's remote address and returns null when neither is available.
        /// </summary>
        protected virtual string? TryGetIpAddressFromRequestHeader()
        {
            string? ipAddress = null;
            string? forwardedIp = Request.Headers["X-Forwarded-For"].FirstOrDefault();
            if (!string.IsNullOrEmpty(forwardedIp))
                ipAddress = forwardedIp.Split(',').FirstOrDefault()?.Trim();
            if (string.IsNullOrEmpty(ipAddress))
                ipAddress = HttpContext.Connection.RemoteIpAddress?.ToString();
            return ipAddress;
        }

        /// <summary>
        /// The cookie lasts 7 days. HttpOnly keeps it from scripts, and Strict SameSite stops it
        /// from being sent on cross-site requests. Its expiry is independent of any expiry the
        /// token manager puts on the token itself.
        /// </summary>
        protected virtual void SetTokenCookie(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return;

            CookieOptions cookieOptions = new()
            {
                HttpOnly = true,
                SameSite = SameSiteMode.Strict,
                Expires = DateTime.UtcNow.AddDays(7),
                Path = "/"
            };

            Response.Cookies.Append("refreshToken", token, cookieOptions);
        }

        /// <summary>
        /// Delete sends an expired "refreshToken" cookie so the browser discards the one set by
        /// SetTokenCookie.
        /// </summary>
        protected virtual void DeleteTokenCookie()
        {
            CookieOptions cookieOptions = new()
            {
                HttpOnly = true,
                Secure = true,
                SameSite = SameSiteMode.Strict
            };

            Response.Cookies.Delete("refreshToken", cookieOptions);
        }

        /// <summary>
        /// Rotates the refresh token. The old token is read from the body only, not from the
        /// cookie, and it must exist and be active. The new token is stored before the old one is
        /// revoked and linked to it through ReplacedByToken. If generation fails, the old token
        /// stays active and the response is 500.
        /// </summary>
        [HttpPost("tokenrefresh")]
        public virtual async Task<ActionResult<AuthenticateResponse<TAuthenticatedUser>>> RefreshToken([FromBody] RefreshTokenRequest req)
        {

            if (req == null || string.IsNullOrWhiteSpace(req.Token))
                return BadRequest(new ErrorMessage("Le Refresh Token est requis !"));

            var refreshToken = await _dataRepository.TokenGetByValueAsync(req.Token);

            if (refreshToken == null || !refreshToken.IsActive)
                return Unauthorized(new ErrorMessage("Refresh Token invalide ou expiré !"));

            var user = await _dataRepository.GetAuthenticatedUserDetailsAsync(refreshToken.UserId);

            if (user == null)
                return Unauthorized(new ErrorMessage("Utilisateur non trouvé !"));

            var jwtToken = await _tokenManager.NewTokenAsync(user);
            string? ipAddress = TryGetIpAddressFromRequestHeader();

            var newRefreshToken = await _tokenManager.NewRefreshTokenAsync(ipAddress);

            if (newRefreshToken != null && !string.IsNullOrEmpty(newRefreshToken.Token))
            {
                newRefreshToken.UserId = user.Id;
                newRefreshToken.CreatedByIp = ipAddress ?? "0.0.0.0";
                await _dataRepository.TokenAddAsync(newRefreshToken);

                // Revocation happens only after the replacement has been persisted, so a failed
                // save of the new token never leaves the user without a valid one.
                refreshToken.Revoked = DateTime.UtcNow;
                refreshToken.RevokedByIp = ipAddress;
                refreshToken.ReplacedByToken = newRefreshToken.Token;
                await _dataRepository.TokenUpdateAsync(refreshToken);

                SetTokenCookie(newRefreshToken.Token);

                return Ok(new AuthenticateResponse<TAuthenticatedUser>
                {
                    Status = AuthenticationStatus.Success,
                    AuthenticatedUser = user,
                    Token = jwtToken,
                    RefreshToken = newRefreshToken.Token
                });
            }

            _logger.Error(null, $"Échec de génération du Refresh Token pour {user.UserName} lors du rafraîchissement.");

            return StatusCode(500, "Erreur interne de sécurité.");
        }

        /// <summary>
        /// EmptyBodyBehavior.Allow lets the body be absent, so the token can come from the body or,
        /// failing that, from the cookie.
        /// </summary>
        [HttpPut("tokenrevoke")]
        public virtual async Task<IActionResult> RevokeToken([FromBody(EmptyBodyBehavior = Microsoft.AspNetCore.Mvc.ModelBinding.EmptyBodyBehavior.Allow)] string? token)
        {
            // Only a null body falls back to the cookie. An explicit empty string skips the cookie
            // and gets 400 below.
            if (token == null)
                token = Request.Cookies["refreshToken"];

            if (string.IsNullOrEmpty(token))
                return BadRequest(new ErrorMessage("Token is required !"));

            var refreshToken = await _dataRepository.TokenGetByValueAsync(token);

            // Unknown or already inactive tokens are left untouched, but the caller still gets
            // 200.
            if (refreshToken != null && refreshToken.IsActive)
            {
                refreshToken.Revoked = DateTime.UtcNow;
                refreshToken.RevokedByIp = TryGetIpAddressFromRequestHeader();
                await _dataRepository.TokenUpdateAsync(refreshToken);
            }

            // The cookie is cleared whether or not a stored token was revoked.
            DeleteTokenCookie();

            return Ok(new OkMessage("Token has been revoked !"));
        }
    }
}
