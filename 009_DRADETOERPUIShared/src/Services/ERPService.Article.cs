/*
 * Deletes articles, their product-account links and article families on the server by posting a
 * DeleteRequest that wraps a single integer id to a route under "articlecontroller". All three
 * methods follow the same steps: send the request without a cancellation token, log a warning with
 * the id and error message if the result reports failure, and hand the same ApiResult back so the
 * caller decides how to react.
 */
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Article ----

        public async Task<ApiResult<DeleteResult?>> Article_DeleteAsync(int articleId)
        {
            // CancellationToken.None is passed, so a caller cannot abort the request once it has
            // started.
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("articlecontroller", "articledelete"),
                new DeleteRequest(articleId),
                CancellationToken.None);
            // A failure is only logged here, and the result is returned unchanged either way.
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Article_DeleteAsync (id={articleId}) : {result.ErrorMessage}");
            return result;
        }

        public async Task<ApiResult<DeleteResult?>> ArticleCompteProduit_DeleteAsync(int id)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("articlecontroller", "articlecompteproduitdelete"),
                new DeleteRequest(id),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier ArticleCompteProduit_DeleteAsync (id={id}) : {result.ErrorMessage}");
            return result;
        }

        public async Task<ApiResult<DeleteResult?>> ArticleFamily_DeleteAsync(int id)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("articlecontroller", "articlefamilydelete"),
                new DeleteRequest(id),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier ArticleFamily_DeleteAsync (id={id}) : {result.ErrorMessage}");
            return result;
        }
    }
}
