/*
 * Body for a token refresh; the JSON key refreshToken maps onto the Token property, which defaults
 * to empty.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class RefreshTokenRequest
    {
        #region Properties

        // Les clients envoient { RefreshToken = ... }.
        [System.Text.Json.Serialization.JsonPropertyName("refreshToken")]
        public string Token { get; set; } = string.Empty;

        #endregion
    }
}
