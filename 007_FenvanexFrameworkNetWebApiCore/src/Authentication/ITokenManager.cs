using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.WebApi.Core.Authentication
{
    /// <summary>
    /// Interface de gestion des tokens
    /// </summary>
    public interface ITokenManager<TSettings, TAuthenticatedUser>
        where TSettings : WebApiSettingsBase
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        /// <summary>
        /// Création d'un nouveau jeton pour un utilisateur
        /// </summary>
        /// <param name="user">Utilisateur authentifié instancier suivant la classe AuthenticatedUserBase</param>
        /// <returns>Jeton d'autorisation</returns>
        Task<string> NewTokenAsync(TAuthenticatedUser user);

        /// <summary>
        /// Vérifie la validité d'un jeton d'autorisation
        /// </summary>
        /// <param name="token">Jeton généré pour un utilisateur</param>
        /// <returns>Principal si valide sinon null</returns>
        Task<ClaimsPrincipal> VerifyTokenAsync(string token);

        /// <summary>
        /// Création d'un nouveau refresh-token.
        /// </summary>
        /// <param name="ipAddress">Ip</param>
        /// <returns>Refresh token</returns>
        Task<RefreshToken> NewRefreshTokenAsync(string ipAddress);
    }
}
