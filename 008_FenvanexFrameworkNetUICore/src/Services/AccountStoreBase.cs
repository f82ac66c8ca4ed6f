using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using static Fenvanex.Framework.Net.Core.Routes;
using Fenvanex.Framework.Net.UI.Core.Messages;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    public abstract class AccountStoreBase<TAuthenticatedUser> : ObservableObject
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        #region proprietes
        public string? AccessToken { get; set; }
        public string? RefreshToken { get; set; }
        public TAuthenticatedUser? CurrentUser { get; private set; }
        /// <summary>
        /// A user with empty names yields an empty string rather than null; null means no user is
        /// set.
        /// </summary>
        public virtual string? CurrentUserDisplay => this.CurrentUser == null ? null : $"{this.CurrentUser.FirstName} {this.CurrentUser.LastName}".Trim();


        [MemberNotNullWhen(true, nameof(AccessToken))]
        public bool IsLoggedIn => !string.IsNullOrWhiteSpace(this.AccessToken);
        #endregion
        private static readonly JsonSerializerOptions _jsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };


        #region Methodes
        public virtual async Task<bool> RefreshSessionAsync(HttpClient client)
        {
            // On ne peut pas rafraîchir s'il n'y a pas de refresh token
            if (string.IsNullOrEmpty(this.RefreshToken))
                return false; 

            // Préparer la requête (la méthode peut surcharger la façon dont on appelle)
            var response = await client.PostAsJsonAsync(Combine("security", "tokenrefresh"), new { RefreshToken }, _jsonOptions);

            if (response.IsSuccessStatusCode)
            {
                var newData = await response.Content.ReadFromJsonAsync<AuthenticateResponse<TAuthenticatedUser>>(_jsonOptions);
                // A success status with a null body still counts as a lost session and returns
                // false.
                if (newData != null)
                {
                    // Mettre à jour les valeurs en mémoire pour que la requête d'origine soit relancée avec succès
                    this.AccessToken = newData.Token;
                    // The refresh token is replaced too, so the previous one is never sent again
                    // by this store; CurrentUser stays unchanged.
                    this.RefreshToken = newData.RefreshToken;

                    return true; // On annonce à l'appelant qu'on peut réessayer
                }
            }

            // Si on est ici, le serveur a refusé le refresh token -> Session perdue
            return false;
        }


        /// Méthode publique pour mettre à jour l'identité de manière encapsulée
        public virtual void UpdateIdentity(string accessToken, string refreshToken, TAuthenticatedUser user)
        {
            // All three values are checked before the message is sent, but a null user is found
            // only after both tokens have already been overwritten.
            this.AccessToken = accessToken ?? throw new ArgumentNullException(nameof(accessToken));
            this.RefreshToken = refreshToken ?? throw new ArgumentNullException(nameof(refreshToken));
            this.CurrentUser = user ?? throw new ArgumentNullException(nameof(user));

            // On notifie les ViewModels avec le type concret TAuthenticatedUser
            WeakReferenceMessenger.Default.Send(new AuthenticationChangedMessage<TAuthenticatedUser>(true, CurrentUser));
        }

        public virtual void Logout()
        {
            this.AccessToken = null;
            this.RefreshToken = null;
            this.CurrentUser = default;
            // Subscribers get false with a null user, matching the cleared tokens.
            WeakReferenceMessenger.Default.Send(new AuthenticationChangedMessage<TAuthenticatedUser>(false, null));
        }
        #endregion
    }
}
