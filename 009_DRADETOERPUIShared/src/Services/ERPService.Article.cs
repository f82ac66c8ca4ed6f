using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Mapster;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Article ----

        public async Task<ApiResult<DeleteResult?>> Article_DeleteAsync(int articleId)
        {
            // No cancellation token reaches the caller, so a slow delete cannot be cancelled from
            // the UI.
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("articlecontroller", "articledelete"),
                new DeleteRequest(articleId),
                CancellationToken.None);
            // Only business failures are logged here; the result is returned unchanged in every
            // case.
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Article_DeleteAsync (id={articleId}) : {result.ErrorMessage}");
            return result;
        }

        /// <summary>
        /// Same shape as Article_DeleteAsync: the id is wrapped in a DeleteRequest and posted to
        /// the article controller.
        /// </summary>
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

        /// <summary>
        /// Article families go through the article controller too, only the action name differs.
        /// </summary>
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

        public Task<ApiResult<ArticleSearchResponse?>> Article_SearchAsync(ArticleSearchRequest request, CancellationToken cancelToken = default)
            => Post<ArticleSearchResponse?>(R.ArticleController, R.Article_Search, request, cancelToken);

        public Task<ApiResult<BArticleToEdit?>> Article_GetForEditAsync(int articleId)
            => GetForEdit<ArticleToEdit, BArticleToEdit>(R.ArticleController, R.Article_GetForEdit, new() { [nameof(articleId)] = articleId });

        public Task<ApiResult<int?>> Article_EditAsync(BArticleToEdit article)
            => Post<int?>(R.ArticleController, R.Article_Edit, article.Adapt<ArticleToEdit>());

        public Task<ApiResult<int?>> ArticleCompteProduit_EditAsync(BArticleCompteProduitToEdit item)
            => Post<int?>(R.ArticleController, R.ArticleCompteProduit_Edit, item.Adapt<ArticleCompteProduitToEdit>());

        public Task<ApiResult<ArticlesExportCsvResponse?>> Articles_ExportCsvAsync(ArticlesExportCsvRequest request, CancellationToken cancelToken)
            => Post<ArticlesExportCsvResponse?>(R.ArticleController, R.Articles_ExportCsv, request, cancelToken);

        public Task<ApiResult<IEnumerable<ArticleFamilyToList>?>> ArticleFamily_SearchAsync(int? companyId)
            => Get<IEnumerable<ArticleFamilyToList>?>(R.ArticleController, R.ArticleFamily_Search, new() { [nameof(companyId)] = companyId });

        public Task<ApiResult<BArticleFamilyToEdit?>> ArticleFamily_GetForEditAsync(int id)
            => GetForEdit<ArticleFamilyToEdit, BArticleFamilyToEdit>(R.ArticleController, R.ArticleFamily_GetForEdit, new() { [nameof(id)] = id });

        public Task<ApiResult<int?>> ArticleFamily_EditAsync(BArticleFamilyToEdit family)
            => Post<int?>(R.ArticleController, R.ArticleFamily_Edit, family.Adapt<ArticleFamilyToEdit>());

        public Task<ApiResult<ArticlesFileSearchResponse?>> ArticlesAppFile_SearchAsync(ArticlesFileSearchRequest searchRequest, CancellationToken cancelToken = default)
            => Post<ArticlesFileSearchResponse?>(R.ArticleController, R.ArticlesAppFile_Search, searchRequest, cancelToken);

        // ---- Stock : emplacements, mouvements, état du stock ----

        public async Task<ApiResult<IEnumerable<StockLocationToList>?>> StockLocation_GetListAsync(int companyId)
            => Select(await Get<StockLocationSearchResponse>(R.StockController, R.StockLocation_GetList, new() { [nameof(companyId)] = companyId }),
                d => (IEnumerable<StockLocationToList>)d.Items);

        public Task<ApiResult<BStockLocationToEdit?>> StockLocation_GetForEditAsync(int id)
            => GetForEdit<StockLocationToEdit, BStockLocationToEdit>(R.StockController, R.StockLocation_GetForEdit, new() { [nameof(id)] = id });

        public Task<ApiResult<int?>> StockLocation_EditAsync(BStockLocationToEdit location)
            => Post<int?>(R.StockController, R.StockLocation_Edit, location.Adapt<StockLocationToEdit>());

        public Task<ApiResult<StockMovementSearchResponse?>> StockMovement_SearchAsync(StockMovementSearchRequest request)
            => Post<StockMovementSearchResponse?>(R.StockController, R.StockMovement_Search, request);

        public Task<ApiResult<BStockMovementToEdit?>> StockMovement_GetForEditAsync(int id)
            => GetForEdit<StockMovementToEdit, BStockMovementToEdit>(R.StockController, R.StockMovement_GetForEdit, new() { [nameof(id)] = id });

        public Task<ApiResult<int?>> StockMovement_EditAsync(BStockMovementToEdit movement)
            => Post<int?>(R.StockController, R.StockMovement_Edit, movement.Adapt<StockMovementToEdit>());

        public Task<ApiResult<bool>> StockMovement_ReceiveAsync(StockMovementReceiptRequest request)
            => Post<bool>(R.StockController, R.StockMovement_Receive, request);

        public Task<ApiResult<bool>> StockMovement_CancelAsync(int movementId)
            => PostQuery<bool>(R.StockController, R.StockMovement_Cancel, new() { [nameof(movementId)] = movementId });

        public Task<ApiResult<ArticleStockSearchResponse?>> ArticleStock_SearchAsync(ArticleStockSearchRequest request)
            => Post<ArticleStockSearchResponse?>(R.StockController, R.ArticleStock_Search, request);

        // ---- TVA ----

        public Task<ApiResult<VatSearchResponse?>> Vat_SearchAsync(VatSearchRequest request, CancellationToken cancelToken = default)
            => Post<VatSearchResponse?>(R.VatController, R.Vat_Search, request, cancelToken);

        public Task<ApiResult<BVatToEdit?>> Vat_GetForEditAsync(int vatId)
            => GetForEdit<VatToEdit, BVatToEdit>(R.VatController, R.Vat_GetForEdit, new() { [nameof(vatId)] = vatId });

        public Task<ApiResult<int?>> Vat_EditAsync(BVatToEdit vat)
            => Post<int?>(R.VatController, R.Vat_Edit, vat.Adapt<VatToEdit>());
    }
}
