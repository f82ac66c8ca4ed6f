/*
 * Defines authentication for a user type derived from AuthenticatedUserBase: sign-in by
 * credentials or security identifier, token refresh, logout and update checks, all asynchronous.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

public interface ISecurityService<TAuthenticatedUser>
    where TAuthenticatedUser : AuthenticatedUserBase
{
    Task<ApiResult<AuthenticateResponse<TAuthenticatedUser>>> AuthenticateAsync(string username, string password);
    Task<ApiResult<AuthenticateResponse<TAuthenticatedUser>>> AuthenticateBySecurityIdentifierAsync(string sid);
    Task<CheckForUpdateResponse> CheckUpdateAsync(string appName, string currentVersion);
    /// <summary>
    /// Returns a plain bool instead of an ApiResult, so callers only learn whether the refresh
    /// succeeded.
    /// </summary>
    Task<bool> RefreshTokenAsync();
    Task LogoutAsync();
}
