/*
 * Deletes clients, cadrans and cloches by posting a DeleteRequest with the entity id, the client
 * through "clientcontroller" and the other two through "sitecontroller". Each call runs without a
 * cancellation token, writes a warning naming the method and id when the result is unsuccessful,
 * and returns the same ApiResult to the caller.
 */
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using Mapster;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Cloche (domaine client : Client / Site / Cadran / Cloche) ----

        public async Task<ApiResult<DeleteResult?>> Client_DeleteAsync(int clientId)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("clientcontroller", "client/delete"),
                new DeleteRequest(clientId),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Client_DeleteAsync (id={clientId}) : {result.ErrorMessage}");
            return result;
        }

        public async Task<ApiResult<DeleteResult?>> Cadran_DeleteAsync(int cadranId)
        {
            // Cadran and Cloche use the same "sitecontroller" route and differ only in the action
            // path, so that path is what decides which entity the id is deleted from.
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("sitecontroller", "cadran/delete"),
                new DeleteRequest(cadranId),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Cadran_DeleteAsync (id={cadranId}) : {result.ErrorMessage}");
            return result;
        }

        public async Task<ApiResult<DeleteResult?>> Cloche_DeleteAsync(int clocheId)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("sitecontroller", "cloche/delete"),
                new DeleteRequest(clocheId),
                CancellationToken.None);
            // A failure is only logged, and nothing is retried or thrown here.
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Cloche_DeleteAsync (id={clocheId}) : {result.ErrorMessage}");
            return result;
        }
    }
}
