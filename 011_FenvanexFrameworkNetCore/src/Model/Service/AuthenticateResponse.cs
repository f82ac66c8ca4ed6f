/*
 * Authentication result, generic over the user type, with a status, a token pair and the error
 * list inherited from BaseResponse.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AuthenticateResponse<TAuthenticatedUser> : BaseResponse
    {
        public AuthenticationStatus Status { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public TAuthenticatedUser AuthenticatedUser { get; set; } = default!;
        /// <summary>
        /// IsValid needs a non-null user and both tokens non-blank; it ignores Status and Errors,
        /// so an error can coexist with a valid result.
        /// </summary>
        public bool IsValid => AuthenticatedUser != null && !string.IsNullOrWhiteSpace(Token) && !string.IsNullOrWhiteSpace(RefreshToken);
    }
}
