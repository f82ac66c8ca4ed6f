/*
 * Authenticates against the API and keeps the shared account store in step with the server. Both
 * login paths build an AuthenticateRequest and pass it through one sequence: fetch the server's
 * RSA public key, encrypt the non-empty credential fields in place, post the request, and on a
 * complete reply push the token, refresh token and user into the store. Refresh and update checks
 * catch every exception and report failure through their return value. Logout clears the store
 * whatever the server answers.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    /// <summary>
    /// Implémentation du service de sécurité supportant Login Standard, AutoLogin Windows,
    /// Chiffrement RSA, et Gestion de Tokens (Refresh/Revocation).
    /// </summary>
    public abstract class SecurityService<TAuthenticatedUser> : ISecurityService<TAuthenticatedUser>
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        protected readonly HttpClient _http;
        protected readonly AccountStoreBase<TAuthenticatedUser> _accountStore;
        protected readonly IAppLogger _logger;

        /// <summary>
        /// Static and shared by every instance: property names match without regard to case, and
        /// enums are read and written as their names.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public SecurityService(IHttpClientFactory factory, AccountStoreBase<TAuthenticatedUser> accountStore, IAppLogger logger)
        {
            // The named client is created once in the constructor and reused for every call of
            // this instance.
            _http = factory.CreateClient("FenvanexAPI");
            _accountStore = accountStore;
            _logger = logger;
        }

        #region --- AUTHENTIFICATION CORE ---

        /// <summary>
        /// Séquence partagée : Récupération clé RSA -> Chiffrement -> Envoi -> Mise à jour AccountStore.
        /// </summary>
        private async Task<ApiResult<AuthenticateResponse<TAuthenticatedUser>>> ExecuteAuthSequenceAsync(AuthenticateRequest request, string logLabel)
        {
            // Only HttpRequestException is caught here. Other exceptions, such as a malformed RSA
            // key or JSON body, propagate to the caller.
            try
            {
                _logger.Debug($"Début de la séquence d'authentification RSA ({logLabel}).");

                // GetFromJsonAsync throws HttpRequestException on a non-success status, which ends
                // in the 503 branch below. A blank key returns 410 instead.
                var pubKey = await _http.GetFromJsonAsync<string>(Routes.Combine("security", "getrsakey"));
                if (string.IsNullOrWhiteSpace(pubKey))
                {
                    _logger.Warn("Clé RSA non récupérée.");
                    return ApiResult<AuthenticateResponse<TAuthenticatedUser>>.Failure("Échec de récupération de la clé de sécurité.", 410);
                }

                using var rsa = RSAHelper.BuildFromXmlString(pubKey);
                request.RsaXmlPublicKey = pubKey;

                // Chiffrement des données sensibles
                if (!string.IsNullOrEmpty(request.UserName)) request.UserName = RSAHelper.Encrypt<string>(rsa, request.UserName);
                if (!string.IsNullOrEmpty(request.Password)) request.Password = RSAHelper.Encrypt<string>(rsa, request.Password);
                if (!string.IsNullOrEmpty(request.SecurityIdentifier)) request.SecurityIdentifier = RSAHelper.Encrypt<string>(rsa, request.SecurityIdentifier);

                // This post uses the default JSON options, not _jsonOptions. Only reading the
                // reply uses the shared options.
                var response = await _http.PostAsJsonAsync(Routes.Combine("security", "authenticate"), request);
                
                // The status code is copied from the server's response on both outcomes.
                var result = new ApiResult<AuthenticateResponse<TAuthenticatedUser>> { StatusCode = (int)response.StatusCode, IsSuccess = response.IsSuccessStatusCode };

                if (result.IsSuccess)
                {
                    result.Data = await response.Content.ReadFromJsonAsync<AuthenticateResponse<TAuthenticatedUser>>(_jsonOptions);
                    
                    // On alimente directement le store avec la réponse de l'API
                    if (result.Data?.Token != null && result.Data.AuthenticatedUser != null)
                    {
                        _logger.Info($"Authentification réussie ({logLabel}). Mise à jour du store.");
                        _accountStore.UpdateIdentity(
                            result.Data.Token, 
                            result.Data.RefreshToken ?? "", 
                            result.Data.AuthenticatedUser);
                    }
                }
                else
                {
                    // On failure the raw response body becomes ErrorMessage, whatever its format.
                    result.ErrorMessage = await response.Content.ReadAsStringAsync();
                    _logger.Warn($"Échec auth {logLabel} : {result.StatusCode} - {result.ErrorMessage}");
                }
                return result;
            }
            catch (HttpRequestException ex)
            {
                _logger.Error(ex, "Serveur API injoignable.");
                // 503 is produced locally here; it does not come from a server response.
                return ApiResult<AuthenticateResponse<TAuthenticatedUser>>.Failure("Le serveur est indisponible.", 503);
            }
        }

        public virtual Task<ApiResult<AuthenticateResponse<TAuthenticatedUser>>> AuthenticateAsync(string username, string password)
        {
            var request = new AuthenticateRequest { UserName = username, Password = password };
            return ExecuteAuthSequenceAsync(request, $"User: {username}");
        }

        public virtual Task<ApiResult<AuthenticateResponse<TAuthenticatedUser>>> AuthenticateBySecurityIdentifierAsync(string sid)
        {
            // Only the identifier is set, so UserName and Password stay null and the encryption
            // step skips them.
            var request = new AuthenticateRequest { SecurityIdentifier = sid };
            return ExecuteAuthSequenceAsync(request, "SID Windows");
        }

        #endregion

        #region --- TOKEN MANAGEMENT ---

        /// <summary>
        /// Rafraîchit les tokens en utilisant le RefreshToken actuel de l'AccountStore.
        /// </summary>
        public virtual async Task<bool> RefreshTokenAsync()
        {
            // Without a stored refresh token this returns false without sending any request.
            if (string.IsNullOrEmpty(_accountStore.RefreshToken)) return false;

            try
            {
                // The anonymous object is serialized with _jsonOptions, which set no naming
                // policy, so the property is sent as RefreshToken.
                var response = await _http.PostAsJsonAsync(Routes.Combine("security", "tokenrefresh"), new { RefreshToken = _accountStore.RefreshToken }, _jsonOptions);

                if (response.IsSuccessStatusCode)
                {
                    var refreshResponse = await response.Content.ReadFromJsonAsync<AuthenticateResponse<TAuthenticatedUser>>(_jsonOptions);

                    // Unlike login, refresh requires the refresh token as well. Any missing part
                    // leaves the store unchanged and returns false.
                    if (refreshResponse?.Token != null && refreshResponse?.RefreshToken != null && refreshResponse?.AuthenticatedUser != null)
                    {
                        _accountStore.UpdateIdentity(refreshResponse.Token, refreshResponse.RefreshToken, refreshResponse.AuthenticatedUser);
                        return true;
                    }
                }
                // This is also reached when the status was a success but the body was incomplete.
                // The logged code is then a success code.
                _logger.Warn($"Échec du rafraîchissement token : {response.StatusCode}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du RefreshToken.");
            }

            return false;
        }


        #endregion

        #region --- UPDATE & LOGOUT ---

        public virtual async Task<CheckForUpdateResponse> CheckUpdateAsync(string appName, string currentVersion)
        {
            try
            {
                // On utilise le helper Routes.Combine pour la route racine
                // On passe les paramètres nécessaires à la requête
                var queryParams = $"{Routes.Combine("security", "checkforupdate")}?appName={appName}&currentVersion={currentVersion}";
                
                var response = await _http.GetAsync(queryParams);

                if (response.IsSuccessStatusCode)
                {
                   var result =  await response.Content.ReadFromJsonAsync<CheckForUpdateResponse>(_jsonOptions);
                   
                   // A successful status with a null body still yields
                   // CheckForUpdateResponse.Failed().
                   return result ?? CheckForUpdateResponse.Failed();
                }
                
                _logger.Warn($"Le serveur de mise à jour a répondu : {response.StatusCode}");
                return CheckForUpdateResponse.Failed();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur critique lors du check update.");
                // A network or parse error gives the same Failed result as a non-success status,
                // so callers cannot tell the two apart.
                return CheckForUpdateResponse.Failed();
            }
        }

        /// <summary>
        /// Déconnecte l'utilisateur en révoquant le token côté serveur (Security-First).
        /// </summary>
        public virtual async Task LogoutAsync()
        {
            try
            {
                // No body is sent. The call carries whatever headers the named client already has.
                var response = await _http.PutAsync(Routes.Combine("security", "tokenrevoke"), null);
                
                if (!response.IsSuccessStatusCode)
                {
                    _logger.Warn($"La révocation du token côté serveur a renvoyé : {response.StatusCode}");
                }
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Erreur lors de la tentative de révocation du token.");
            }
            finally
            {
                // Peu importe le résultat serveur, on vide les données locales (Sécurité d'abord)
                _accountStore.Logout();
                _logger.Info("Déconnexion locale effectuée.");
            }
        }

        #endregion
    }
}
