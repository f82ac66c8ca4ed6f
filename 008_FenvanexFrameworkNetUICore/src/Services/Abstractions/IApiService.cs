/*
 * Declares typed GET, POST, PUT and DELETE calls against the API, each returning an ApiResult.
 * POST, PUT and DELETE have two overloads: one sends an object body, the other sends query
 * parameters.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions
{
    public interface IApiService<TAuthenticatedUser> where TAuthenticatedUser : AuthenticatedUserBase
    {
        // --- GET ---
        Task<ApiResult<T>> GetAsync<T>(string baseUrl, Dictionary<string, object>? queryParams, CancellationToken token);

        // --- POST ---
        Task<ApiResult<T>> PostAsync<T>(string url, object body, CancellationToken cancelToken);
        /// <summary>
        /// A Dictionary argument, or a null literal, binds to this overload and not to the
        /// object-body one, because Dictionary is the more specific parameter type.
        /// </summary>
        Task<ApiResult<T>> PostAsync<T>(string baseUrl, Dictionary<string, object>? queryParams, CancellationToken token);

        // --- PUT ---
        Task<ApiResult<T>> PutAsync<T>(string url, object body, CancellationToken cancelToken);
        Task<ApiResult<T>> PutAsync<T>(string url, Dictionary<string, object>? queryParams, CancellationToken token);

        // --- DELETE ---
        Task<ApiResult<T>> DeleteAsync<T>(string url, object body, CancellationToken cancelToken);
        Task<ApiResult<T>> DeleteAsync<T>(string url, Dictionary<string, object>? queryParams, CancellationToken token);
    }

}
