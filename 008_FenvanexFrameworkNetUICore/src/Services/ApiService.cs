/*
 * Shared HTTP plumbing for API client services. The verb methods either serialize a body as JSON
 * or turn a dictionary into query parameters, and every one of them goes through SendAsync.
 * SendAsync wraps the response in an ApiResult holding the status code, the success flag and
 * either the deserialized data or the error text. It turns caller cancellation, an unreachable
 * server and unreadable JSON into failed results with a message and a code. Derived services share
 * the client, the account store and the logger through protected fields.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    /// <summary>
    /// Base des services clients de l'API : chaque appel passe par le client nommé "FenvanexAPI"
    /// (jeton ajouté par AuthenticatingHandler) et rend un ApiResult au lieu de lever une exception.
    /// </summary>
    public abstract class ApiService<TAuthenticatedUser> : IApiService<TAuthenticatedUser>
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        protected readonly HttpClient _http;
        protected readonly AccountStoreBase<TAuthenticatedUser> _accountStore;
        protected readonly IAppLogger _logger;

        /// <summary>
        /// Lecture tolérante : noms insensibles à la casse, énumérations en texte ou en nombre.
        /// </summary>
        protected static readonly JsonSerializerOptions _jsonOptions = new(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        protected ApiService(IHttpClientFactory factory, AccountStoreBase<TAuthenticatedUser> accountStore, IAppLogger logger)
        {
            // The client is created once per service instance by name, so the handlers configured
            // for that name apply to every call.
            _http = factory.CreateClient("FenvanexAPI");
            _accountStore = accountStore;
            _logger = logger;
        }

        // --- GET ---
        public Task<ApiResult<T>> GetAsync<T>(string baseUrl, Dictionary<string, object>? queryParams = null, CancellationToken token = default)
            => SendAsync<T>(HttpMethod.Get, BuildUrl(baseUrl, queryParams), null, token);

        // --- POST ---
        public Task<ApiResult<T>> PostAsync<T>(string url, object body, CancellationToken cancelToken = default)
            => SendAsync<T>(HttpMethod.Post, url, JsonContent.Create(body, body?.GetType() ?? typeof(object)), cancelToken);

        /// <summary>
        /// A Dictionary argument binds to this overload rather than to the object-body one, so it
        /// becomes query parameters and the request has no body.
        /// </summary>
        public Task<ApiResult<T>> PostAsync<T>(string baseUrl, Dictionary<string, object>? queryParams, CancellationToken token = default)
            => SendAsync<T>(HttpMethod.Post, BuildUrl(baseUrl, queryParams), null, token);

        // --- PUT ---
        public Task<ApiResult<T>> PutAsync<T>(string url, object body, CancellationToken cancelToken = default)
            => SendAsync<T>(HttpMethod.Put, url, JsonContent.Create(body, body?.GetType() ?? typeof(object)), cancelToken);

        public Task<ApiResult<T>> PutAsync<T>(string url, Dictionary<string, object>? queryParams, CancellationToken token = default)
            => SendAsync<T>(HttpMethod.Put, BuildUrl(url, queryParams), null, token);

        // --- DELETE ---
        public Task<ApiResult<T>> DeleteAsync<T>(string url, object body, CancellationToken cancelToken = default)
            => SendAsync<T>(HttpMethod.Delete, url, JsonContent.Create(body, body?.GetType() ?? typeof(object)), cancelToken);

        public Task<ApiResult<T>> DeleteAsync<T>(string url, Dictionary<string, object>? queryParams, CancellationToken token = default)
            => SendAsync<T>(HttpMethod.Delete, BuildUrl(url, queryParams), null, token);

        /// <summary>
        /// Ajoute les paramètres à l'url ; les valeurs nulles sont omises.
        /// </summary>
        protected static string BuildUrl(string baseUrl, Dictionary<string, object>? queryParams)
        {
            // A null or empty dictionary returns the url unchanged.
            if (queryParams == null || queryParams.Count == 0) return baseUrl;

            // DateTime is matched before IFormattable so that dates use the round-trip "o" format,
            // and other numbers use the invariant culture so no decimal comma appears. Example:
            // "items?page=2" with q="a b", price=1.5 and x=null gives
            // "items?page=2&q=a%20b&price=1.5".
            var query = string.Join("&", queryParams
                .Where(p => p.Value != null)
                .Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value switch
                {
                    DateTime dt => dt.ToString("o"),
                    DateOnly d => d.ToString("yyyy-MM-dd"),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => p.Value.ToString() ?? string.Empty
                })}"));
            // If every value was null, the query is empty and the bare url is returned with no
            // trailing '?'.
            return string.IsNullOrEmpty(query) ? baseUrl : $"{baseUrl}{(baseUrl.Contains('?') ? "&" : "?")}{query}";
        }

        protected virtual async Task<ApiResult<T>> SendAsync<T>(HttpMethod method, string url, HttpContent? content, CancellationToken token)
        {
            try
            {
                // Disposing the request also disposes its content.
                using var request = new HttpRequestMessage(method, url) { Content = content };
                using var response = await _http.SendAsync(request, token);

                // StatusCode is filled even on failure, so callers can act on it.
                var result = new ApiResult<T> { StatusCode = (int)response.StatusCode, IsSuccess = response.IsSuccessStatusCode };
                if (result.IsSuccess)
                {
                    // Une réponse sans corps (Ok() ou 204) laisse Data à sa valeur par défaut.
                    var raw = await response.Content.ReadAsStringAsync(token);
                    if (!string.IsNullOrWhiteSpace(raw))
                        result.Data = JsonSerializer.Deserialize<T>(raw, _jsonOptions);
                }
                else
                {
                    // L'appelant journalise l'échec métier avec son propre contexte.
                    result.ErrorMessage = await response.Content.ReadAsStringAsync(token);
                }
                return result;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Only a cancellation of the caller's token is caught here; any other
                // OperationCanceledException, such as a client timeout, reaches the caller.
                return ApiResult<T>.Failure("Requête annulée.", 499);
            }
            catch (HttpRequestException ex)
            {
                _logger.Error(ex, "Serveur API injoignable.");
                // Network failures are logged and mapped to 503, and JSON failures below to 500
                // with the url logged; any other exception reaches the caller.
                return ApiResult<T>.Failure("Le serveur est indisponible.", 503);
            }
            catch (JsonException ex)
            {
                _logger.Error(ex, $"Réponse illisible de {url}.");
                return ApiResult<T>.Failure("Réponse du serveur illisible.", 500);
            }
        }
    }
}
