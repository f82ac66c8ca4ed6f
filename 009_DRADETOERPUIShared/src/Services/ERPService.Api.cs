using System.Runtime.CompilerServices;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Forme commune des appels métier : appel, avertissement si échec, résultat rendu ----

        private async Task<ApiResult<T>> WarnOnFailure<T>(Task<ApiResult<T>> call, string caller)
        {
            var result = await call;
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier {caller} : {result.ErrorMessage}");
            return result;
        }

        /// <summary>POST du corps JSON sur controller/action.</summary>
        private Task<ApiResult<T>> Post<T>(string controller, string action, object body, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => WarnOnFailure(PostAsync<T>(Routes.Combine(controller, action), body, cancelToken), caller);

        /// <summary>POST dont les valeurs passent dans la query string.</summary>
        private Task<ApiResult<T>> PostQuery<T>(string controller, string action, Dictionary<string, object> query, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => WarnOnFailure(PostAsync<T>(Routes.Combine(controller, action), query, cancelToken), caller);

        private Task<ApiResult<T>> Get<T>(string controller, string action, Dictionary<string, object> query = null, CancellationToken cancelToken = default, [CallerMemberName] string caller = "")
            => WarnOnFailure(GetAsync<T>(Routes.Combine(controller, action), query, cancelToken), caller);

        /// <summary>Rend le même résultat avec la donnée transformée (réponse serveur vers type UI).</summary>
        private static ApiResult<TOut> Select<TIn, TOut>(ApiResult<TIn> result, Func<TIn, TOut> select) => new()
        {
            IsSuccess = result.IsSuccess,
            StatusCode = result.StatusCode,
            ErrorMessage = result.ErrorMessage,
            Data = result.Data is null ? default : select(result.Data)
        };

        /// <summary>GET d'un objet serveur, mappé (Mapster) vers son type B* éditable.</summary>
        private async Task<ApiResult<TB>> GetForEdit<TDto, TB>(string controller, string action, Dictionary<string, object> query, [CallerMemberName] string caller = "")
            => Select(await Get<TDto>(controller, action, query, default, caller), d => d.Adapt<TB>());

        /// <summary>Mappe un élément, null (et journalisé) si le mapping échoue.</summary>
        private TB TryMap<TB>(object item) where TB : class
        {
            try { return item.Adapt<TB>(); }
            catch (Exception ex) { _logger.Error(ex, $"Mapping vers {typeof(TB).Name} impossible"); return null; }
        }
    }
}
