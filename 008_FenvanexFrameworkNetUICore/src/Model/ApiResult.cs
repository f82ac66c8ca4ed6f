/*
 * Wraps one API call's outcome: a typed payload or error text, plus the HTTP status code. Ok and
 * Failure build consistent combinations. The Is… checks read StatusCode alone, never IsSuccess.
 */
using System.Net;

namespace Fenvanex.Framework.Net.UI.Core.Model
{
    /// <summary>
    /// Encapsulateur standard des réponses API Fenvanex.
    /// </summary>
    public class ApiResult<T>
    {
        public T? Data { get; set; }
        public string? ErrorMessage { get; set; }
        public int StatusCode { get; set; }
        /// <summary>
        /// IsSuccess is settable and independent of StatusCode, so code that builds a result by
        /// hand must set both.
        /// </summary>
        public bool IsSuccess { get; set; }

        // Helpers pour la sécurité et UX
        public bool IsValidationError => StatusCode == (int)HttpStatusCode.BadRequest;
        public bool IsUnauthorized => StatusCode == (int)HttpStatusCode.Unauthorized;
        public bool IsForbidden => StatusCode == (int)HttpStatusCode.Forbidden;

        public static ApiResult<T> Ok(T data) => new() { IsSuccess = true, Data = data, StatusCode = (int)HttpStatusCode.OK };
        /// <summary>
        /// Failure leaves Data at default(T).
        /// </summary>
        public static ApiResult<T> Failure(string message, int statusCode) => new() { IsSuccess = false, ErrorMessage = message, StatusCode = statusCode };
    }
}
