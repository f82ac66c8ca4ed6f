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

            // Les routes de sécurité ne sont jamais rejouées : un 401 y dit des identifiants ou un
            // jeton de rafraîchissement refusés (et rejouer le rafraîchissement bouclerait).
            if (response.StatusCode != HttpStatusCode.Unauthorized
                || request.RequestUri?.AbsolutePath.Contains($"/{Routes.SecurityController}/", StringComparison.OrdinalIgnoreCase) == true)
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
