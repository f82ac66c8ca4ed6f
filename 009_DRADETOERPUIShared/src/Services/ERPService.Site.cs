using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using Mapster;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using static DRADETO.ERP.Shared.Enums;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Cloche (domaine client : Client / Site / Cadran / Cloche) ----

        public async Task<ApiResult<DeleteResult?>> Client_DeleteAsync(int clientId)
        {
            // Client deletion goes to the client controller, while dials and bells are routed to
            // the site controller.
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("clientcontroller", "client/delete"),
                new DeleteRequest(clientId),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Client_DeleteAsync (id={clientId}) : {result.ErrorMessage}");
            return result;
        }

        /// <summary>
        /// The id is posted in a DeleteRequest body; the call always runs to completion because
        /// CancellationToken.None is passed.
        /// </summary>
        public async Task<ApiResult<DeleteResult?>> Cadran_DeleteAsync(int cadranId)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("sitecontroller", "cadran/delete"),
                new DeleteRequest(cadranId),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Cadran_DeleteAsync (id={cadranId}) : {result.ErrorMessage}");
            return result;
        }

        /// <summary>
        /// A failed delete still returns the result; the warning carries the bell id for tracing.
        /// </summary>
        public async Task<ApiResult<DeleteResult?>> Cloche_DeleteAsync(int clocheId)
        {
            var result = await PostAsync<DeleteResult?>(
                Routes.Combine("sitecontroller", "cloche/delete"),
                new DeleteRequest(clocheId),
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier Cloche_DeleteAsync (id={clocheId}) : {result.ErrorMessage}");
            return result;
        }

        // ---- Site ----

        public Task<ApiResult<SiteSearchResponse?>> Sites_SearchAsync(SiteSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteSearchResponse?>(R.SiteController, R.Sites_Search, searchRequest, cancelToken);

        public Task<ApiResult<SiteSearchByIdResponse?>> Sites_SearchByIdsAsync(SiteSearchByIdRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteSearchByIdResponse?>(R.SiteController, R.Sites_SearchByIds, searchRequest, cancelToken);

        public Task<ApiResult<SiteSearchByClientIdResponse?>> Sites_SearchByClientIdAsync(SiteSearchByClientIdRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteSearchByClientIdResponse?>(R.SiteController, R.Sites_SearchByClientId, searchRequest, cancelToken);

        public Task<ApiResult<BSiteToEdit?>> Site_GetForEditAsync(int siteId)
            => GetForEdit<SiteToEdit, BSiteToEdit>(R.SiteController, R.Site_GetForEdit, new() { [nameof(siteId)] = siteId });

        public Task<ApiResult<int?>> Site_EditAsync(BSiteToEdit site)
            => Post<int?>(R.SiteController, R.Site_Edit, site.Adapt<SiteToEdit>());

        public Task<ApiResult<SiteGetNearbyFromSiteResponse?>> Sites_GetNearbyFromSiteAsync(SiteGetNearbyFromSiteRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteGetNearbyFromSiteResponse?>(R.SiteController, R.Sites_GetNearbyFromSite, searchRequest, cancelToken);

        public Task<ApiResult<SiteGetNearbyFromCoordinatesResponse?>> Sites_GetNearbyFromCoordinatesAsync(SiteGetNearbyFromCoordinatesRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteGetNearbyFromCoordinatesResponse?>(R.SiteController, R.Sites_GetNearbyFromCoordinates, searchRequest, cancelToken);

        public Task<ApiResult<SitesExportCsvResponse?>> Sites_ExportCsvAsync(SitesExportCsvRequest request, CancellationToken cancelToken)
            => Post<SitesExportCsvResponse?>(R.SiteController, R.Sites_ExportCsv, request, cancelToken);

        // ---- Observations de site ----

        public async Task<ApiResult<List<SiteObservationToList>?>> SiteObservations_GetBySiteIdAsync(int siteId)
            => Select(await Get<SiteObservationSearchResponse>(R.SiteController, R.SiteObservations_GetBySiteId, new() { [nameof(siteId)] = siteId }), d => d.Items);

        public Task<ApiResult<BSiteObservationToEdit?>> SiteObservation_GetForEditAsync(int id)
            => GetForEdit<SiteObservationToEdit, BSiteObservationToEdit>(R.SiteController, R.SiteObservation_GetForEdit, new() { [nameof(id)] = id });

        public Task<ApiResult<int?>> SiteObservation_EditAsync(BSiteObservationToEdit observation)
            => Post<int?>(R.SiteController, R.SiteObservation_Edit, observation.Adapt<SiteObservationToEdit>());

        public Task<ApiResult<bool?>> SiteObservation_DeleteAsync(int id)
            => Post<bool?>(R.SiteController, R.SiteObservation_Delete, new DeleteRequest(id));

        // ---- Cadran ----

        public Task<ApiResult<CadranSearchResponse?>> Cadrans_Search(CadranSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<CadranSearchResponse?>(R.SiteController, R.Cadrans_Search, searchRequest, cancelToken);

        public Task<ApiResult<BCadranToEdit?>> Cadran_GetForEditAsync(int cadranId)
            => GetForEdit<CadranToEdit, BCadranToEdit>(R.SiteController, R.Cadran_GetForEdit, new() { [nameof(cadranId)] = cadranId });

        public Task<ApiResult<int?>> Cadran_EditAsync(BCadranToEdit cadran)
            => Post<int?>(R.SiteController, R.Cadran_Edit, cadran.Adapt<CadranToEdit>());

        public Task<ApiResult<bool?>> Cadran_MoveAsync(int cadranId, MoveDirection moveDirection)
            => PostQuery<bool?>(R.SiteController, R.Cadran_Move, new() { [nameof(cadranId)] = cadranId, [nameof(moveDirection)] = moveDirection });

        // ---- Cloche ----

        public Task<ApiResult<ClocheSearchResponse?>> Cloches_Search(ClocheSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ClocheSearchResponse?>(R.SiteController, R.Cloches_Search, searchRequest, cancelToken);

        public Task<ApiResult<BClocheToEdit?>> Cloche_GetForEditAsync(int clocheId)
            => GetForEdit<ClocheToEdit, BClocheToEdit>(R.SiteController, R.Cloche_GetForEdit, new() { [nameof(clocheId)] = clocheId });

        public Task<ApiResult<int?>> Cloche_EditAsync(BClocheToEdit cloche)
            => Post<int?>(R.SiteController, R.Cloche_Edit, cloche.Adapt<ClocheToEdit>());

        public Task<ApiResult<bool?>> Cloche_MoveAsync(int clocheId, MoveDirection moveDirection)
            => PostQuery<bool?>(R.SiteController, R.Cloche_Move, new() { [nameof(clocheId)] = clocheId, [nameof(moveDirection)] = moveDirection });

        public Task<ApiResult<ClochePrintResponse?>> Cloche_PrintAsync(BClocheToEdit cloche, int companyId)
            => Post<ClochePrintResponse?>(R.SiteController, R.Cloche_Print, new ClochePrintRequest { ItemToPrint = cloche.Adapt<ClocheToEdit>(), CompanyId = companyId });

        // ---- Paratonnerre ----

        public Task<ApiResult<ParatonnerreSearchResponse?>> Paratonnerres_Search(ParatonnerreSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ParatonnerreSearchResponse?>(R.SiteController, R.Paratonnerres_Search, searchRequest, cancelToken);

        public Task<ApiResult<BParatonnerreToEdit?>> Paratonnerre_GetForEditAsync(int paratonnerreId)
            => GetForEdit<ParatonnerreToEdit, BParatonnerreToEdit>(R.SiteController, R.Paratonnerre_GetForEdit, new() { [nameof(paratonnerreId)] = paratonnerreId });

        public Task<ApiResult<int?>> Paratonnerre_EditAsync(BParatonnerreToEdit paratonnerre)
            => Post<int?>(R.SiteController, R.Paratonnerre_Edit, paratonnerre.Adapt<ParatonnerreToEdit>());

        public Task<ApiResult<bool?>> Paratonnerre_MoveAsync(int paratonnerreId, MoveDirection moveDirection)
            => PostQuery<bool?>(R.SiteController, R.Paratonnerre_Move, new() { [nameof(paratonnerreId)] = paratonnerreId, [nameof(moveDirection)] = moveDirection });
    }
}
