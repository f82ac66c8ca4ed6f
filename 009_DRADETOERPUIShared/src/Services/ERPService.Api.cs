using System.Runtime.CompilerServices;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Forme commune des appels métier : appel, avertissement si échec (LogOnFailure), résultat rendu ----

        /// <summary>POST du corps JSON sur controller/action.</summary>
        private async Task<ApiResult<T>> Post<T>(string controller, string action, object body, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => LogOnFailure(await PostAsync<T>(Routes.Combine(controller, action), body, cancelToken), caller);

        /// <summary>POST dont les valeurs passent dans la query string.</summary>
        private async Task<ApiResult<T>> PostQuery<T>(string controller, string action, Dictionary<string, object> query, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => LogOnFailure(await PostAsync<T>(Routes.Combine(controller, action), query, cancelToken), caller);

        private async Task<ApiResult<T>> Get<T>(string controller, string action, Dictionary<string, object> query = null, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => LogOnFailure(await GetAsync<T>(Routes.Combine(controller, action), query, cancelToken), caller);

        /// <summary>GET d'un objet serveur, mappé (Mapster) vers son type B* éditable.</summary>
        private async Task<ApiResult<TB>> GetForEdit<TDto, TB>(string controller, string action, Dictionary<string, object> query, [CallerMemberName] string caller = "")
            => MapResult<TDto, TB>(await Get<TDto>(controller, action, query, default, caller));

        /// <summary>Rend le même résultat avec la donnée réduite à la partie que l'interface expose.</summary>
        private static ApiResult<TOut> Select<TIn, TOut>(ApiResult<TIn> result, Func<TIn, TOut> select) => new()
        {
            IsSuccess = result.IsSuccess,
            StatusCode = result.StatusCode,
            ErrorMessage = result.ErrorMessage,
            Data = result.Data is null ? default : select(result.Data)
        };
    }
}
