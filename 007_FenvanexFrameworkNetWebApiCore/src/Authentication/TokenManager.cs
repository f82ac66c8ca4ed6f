/*
 * Issues and checks JSON Web Tokens signed with HMAC-SHA256 using one symmetric key built from the
 * settings secret, and creates random refresh tokens. New tokens combine the base claims from an
 * overridable method with any claims from an optional provider, and carry the configured issuer,
 * audience and lifetime. Verification checks the signature and expiry with no clock tolerance and
 * returns null instead of a principal for bad input.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.WebApi.Core.Authentication
{
    /// <summary>
    /// Optional hook, passed to the constructor, that lets a host add claims to every token issued
    /// by NewTokenAsync.
    /// </summary>
    public interface IAdditionalClaimsProvider<TAuthenticatedUser>
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        Task<IEnumerable<Claim>> GetAdditionalClaimsAsync(TAuthenticatedUser user);
    }

    /// <summary>
    /// Classe de gestion du jeton d'autorisation pour JWT
    /// </summary>
    public class TokenManager<TSettings, TAuthenticatedUser> : ITokenManager<TSettings, TAuthenticatedUser>
        where TSettings : WebApiSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        protected readonly TSettings _settings;
        protected readonly JsonWebTokenHandler _tokenHandler;
        private readonly SymmetricSecurityKey _key;
        private readonly IAdditionalClaimsProvider<TAuthenticatedUser> _additionalClaimsProvider;

        /// <summary>
        /// Constructeur de la classe TokenManager
        /// </summary>
        /// <param name="options">Objet d'options pour la gestion des tokens instancier suivant le type T définit dans ce contexte.</param>
        public TokenManager(IOptions<TSettings> options, IAdditionalClaimsProvider<TAuthenticatedUser> additionalClaimsProvider = null)
        {
            _settings = options.Value;
            _tokenHandler = new JsonWebTokenHandler();
            // Signing in NewTokenAsync and validation in VerifyTokenAsync share this key made from
            // the UTF-8 bytes of Secret, so tokens verify only against the same secret.
            _key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_settings.Secret));
            _additionalClaimsProvider = additionalClaimsProvider;
        }

        /// <summary>
        /// Méthode d'obtention d'un nouveau jeton
        /// </summary>
        /// <param name="user">Objet utilisateur basé sur la classe abstraite AuthenticatedUserBase</param>
        /// <returns>Token au format chaîne de caractère</returns>
        public async Task<string> NewTokenAsync(TAuthenticatedUser user)
        {
            if (user == null)
                return null;

            var claims = (await CreateBaseClaims(user)).ToList();

            if (_additionalClaimsProvider != null)
            {
                var additionalClaims = await _additionalClaimsProvider.GetAdditionalClaimsAsync(user);
                // A provider must return a non-null sequence, since AddRange throws on null;
                // ToList above made the list mutable for this.
                claims.AddRange(additionalClaims);
            }

            // Expiry is absolute from now in UTC: with TokenExpiryMinutes of 30, a token created
            // at 10:00 UTC is rejected from 10:30, because verification allows no clock skew.
            var securityTokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.AddMinutes(_settings.TokenExpiryMinutes),
                Issuer = _settings.Issuer,
                Audience = _settings.Audience,
                SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.HmacSha256Signature)
            };

            return _tokenHandler.CreateToken(securityTokenDescriptor);
        }

        /// <summary>
        /// Virtual point to override default base claims if needed
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        protected virtual Task<IEnumerable<Claim>> CreateBaseClaims(TAuthenticatedUser user)
        {
            // A null user name or security identifier becomes an empty string because a Claim
            // rejects a null value; the name claim uses the standard name claim type URI.
            return Task.FromResult<IEnumerable<Claim>>(new List<Claim>
        {
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.UserName ?? string.Empty),
            new Claim("UserId", user.Id.ToString()),
            new Claim("SID", user.SecurityIdentifier ?? string.Empty)
        });
        }

        public async Task<ClaimsPrincipal> VerifyTokenAsync(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return null;

            // Issuer and audience are written into tokens but not checked here; only the signing
            // key and lifetime must match.
            var validationResult = await _tokenHandler.ValidateTokenAsync(token, new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = _key,
                ValidateLifetime = true,
                ValidateAudience = false,
                ValidateIssuer = false,
                ClockSkew = TimeSpan.Zero,
            });

            if (!validationResult.IsValid)
            {
                // Failures are written to standard output before null is returned below.
                System.Console.WriteLine($"[TOKEN DEBUG] Token validation failed!");
                System.Console.WriteLine($"[TOKEN DEBUG] Exception: {validationResult.Exception?.Message}");
                System.Console.WriteLine($"[TOKEN DEBUG] Token Length: {token.Length}");
                // Math.Min keeps the substring in range for tokens shorter than ten characters.
                System.Console.WriteLine($"[TOKEN DEBUG] Token prefix: {token.Substring(0, Math.Min(token.Length, 10))}");
            }

            // The principal wraps the identity produced by validation, so it carries the claims
            // written by NewTokenAsync.
            return validationResult.IsValid
                ? new ClaimsPrincipal(validationResult.ClaimsIdentity)
                : null;
        }



        /// <summary>
        /// Méthode de création d'un nouveau refresh token
        /// </summary>
        /// <param name="ipAddress">Ip du client (pour la journalisation)</param>
        /// <returns>Token</returns>
        public async Task<RefreshToken> NewRefreshTokenAsync(string ipAddress)
        {
            // A null or empty IP address gives null instead of a token.
            if (string.IsNullOrEmpty(ipAddress))
                return await Task.FromResult(null as RefreshToken);

            // 64 bytes from a cryptographic generator become a 128-character hex string; the token
            // lasts seven days, and nothing here stores it.
            return await Task.FromResult(new RefreshToken
            {
                Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(64)),
                Expires = DateTime.UtcNow.AddDays(7),
                Created = DateTime.UtcNow,
                CreatedByIp = ipAddress
            });
        }
    }
}
