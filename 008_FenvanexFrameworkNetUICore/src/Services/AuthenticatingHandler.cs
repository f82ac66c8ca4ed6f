using System.Net;
using System.Net.Http.Headers;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    /// <summary>
    /// Maillon du client "FenvanexAPI" : ajoute le jeton de l'AccountStore ; sur un 401, rafraîchit
    /// la session (AccountStoreBase.RefreshSessionAsync) puis rejoue une fois la requête.
    /// </summary>
    public class AuthenticatingHandler<TAuthenticatedUser> : DelegatingHandler
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        private readonly AccountStoreBase<TAuthenticatedUser> _accountStore;
        private readonly IHttpClientFactory _factory;

        public AuthenticatingHandler(AccountStoreBase<TAuthenticatedUser> accountStore, IHttpClientFactory factory)
        {
            _accountStore = accountStore;
            _factory = factory;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            SetToken(request);
            var response = await base.SendAsync(request, cancellationToken);

            // La route de rafraîchissement elle-même n'est jamais rejouée (sinon boucle sur un jeton refusé).
            if (response.StatusCode != HttpStatusCode.Unauthorized
                || request.RequestUri?.AbsolutePath.EndsWith(Routes.Combine(Routes.SecurityController, Routes.SecurityRefreshToken), StringComparison.OrdinalIgnoreCase) == true)
                return response;

            using var client = _factory.CreateClient("FenvanexAPI");
            if (!await _accountStore.RefreshSessionAsync(client))
                return response;

            response.Dispose();
            SetToken(request);
            return await base.SendAsync(request, cancellationToken);
        }

        private void SetToken(HttpRequestMessage request)
        {
            request.Headers.Authorization = _accountStore.IsLoggedIn
                ? new AuthenticationHeaderValue("Bearer", _accountStore.AccessToken)
                : null;
        }
    }
}
