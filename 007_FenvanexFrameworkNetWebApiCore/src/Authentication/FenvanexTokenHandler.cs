/*
 * Authenticates requests from a Bearer token in the Authorization header. It passes the token text
 * to an injected token manager and turns the returned principal into a ticket for this scheme. A
 * missing header gives no result, so other schemes can still run. A malformed header, a null
 * principal or a thrown exception each give a failure.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.WebApi.Core.Authentication
{
    public class FenvanexTokenHandler<TSettings, TAuthenticatedUser> : AuthenticationHandler<TokenAuthOptions>
        where TSettings : WebApiSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        /// <summary>
        /// Does all signature and expiry checking; this handler only extracts the token and maps
        /// the outcome.
        /// </summary>
        private readonly ITokenManager<TSettings, TAuthenticatedUser> _tokenManager;

        public FenvanexTokenHandler(
            IOptionsMonitor<TokenAuthOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager)
            : base(options, logger, encoder)
        {
            _tokenManager = tokenManager;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (!Request.Headers.TryGetValue("Authorization", out var authHeader))
            {
                return AuthenticateResult.NoResult(); // Pas de header → continue vers AD
            }

            var headerValue = authHeader.ToString();

            // Si le header n'est pas Bearer → échec
            if (string.IsNullOrEmpty(headerValue) || !headerValue.StartsWith("Bearer ", System.StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticateResult.Fail("Format de header Authorization invalide.");
            }

            // Skips the seven characters of "Bearer "; the prefix test ignores case, so "bearer
            // abc" gives "abc".
            var token = headerValue.Substring(7);

            try
            {
                var principal = await _tokenManager.VerifyTokenAsync(token);

                if (principal == null)
                {
                    return AuthenticateResult.Fail("Jeton invalide ou expiré.");
                }

                var ticket = new AuthenticationTicket(principal, Scheme.Name);
                return AuthenticateResult.Success(ticket);
            }
            catch (System.Exception ex)
            {
                // The exception message is added to the failure text, so errors from the manager
                // become a failed authentication instead of propagating.
                return AuthenticateResult.Fail("Erreur lors de la validation du jeton : " + ex.Message);
            }
        }
    }

    // Option simple pour ASP.NET Core 8
    public class TokenAuthOptions : AuthenticationSchemeOptions
    {
    }
}
