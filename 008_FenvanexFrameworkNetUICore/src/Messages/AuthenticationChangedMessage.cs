using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.UI.Core.Messages
{
    /// <summary>
    /// Message diffusé lors d'un changement d'état d'authentification (Connexion/Déconnexion).
    /// </summary>
    public record AuthenticationChangedMessage<T>(bool IsLoggedIn, T User) where T : AuthenticatedUserBase;
}
