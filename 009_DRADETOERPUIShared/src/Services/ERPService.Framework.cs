/*
 * Wraps the framework server routes for companies, company report layouts, RIBs, numbering, user
 * groups, user rights and passwords. Each call goes through the class's PostAsync or GetAsync on a
 * path built by Routes.Combine, then through LogOnFailure, which logs a warning for a failed
 * result and hands the result back unchanged. The GetForEdit reads fetch a server DTO, and
 * MapResult adapts it with Mapster into the B-prefixed editable model. The Edit writes adapt the
 * editable model back to the server DTO before posting. The password methods first ask the server
 * for an RSA public key and send the passwords encrypted with it.
 */
using System.Net.Http.Json;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Services
{
    /// <summary>
    /// Appels des routes du framework (Routes de 011) : sociétés, RIB, états, numérotation,
    /// groupes, droits et mots de passe.
    /// </summary>
    public partial class ERPService
    {
        /// <summary>
        /// Reporte le résultat d'un appel en convertissant la donnée (DTO du serveur) en modèle éditable.
        /// </summary>
        private static ApiResult<TDest> MapResult<TSource, TDest>(ApiResult<TSource> result) => new()
        {
            IsSuccess = result.IsSuccess,
            StatusCode = result.StatusCode,
            ErrorMessage = result.ErrorMessage,
            Data = result.Data == null ? default : result.Data.Adapt<TDest>()
        };

        /// <summary>
        /// Reporte le résultat d'un appel en n'en gardant qu'une partie (réponse enveloppée du serveur).
        /// </summary>
        private static ApiResult<TDest> MapResult<TSource, TDest>(ApiResult<TSource> result, Func<TSource, TDest> select) => new()
        {
            IsSuccess = result.IsSuccess,
            StatusCode = result.StatusCode,
            ErrorMessage = result.ErrorMessage,
            Data = result.Data == null ? default : select(result.Data)
        };

        /// <summary>
        /// Only a result whose IsSuccess is false is logged. The same instance is returned, so the
        /// helper can wrap any call inline. The operation label often carries ids, for example
        /// "Company_GetForEditAsync (id=5)".
        /// </summary>
        private ApiResult<T> LogOnFailure<T>(ApiResult<T> result, string operation)
        {
            if (!result.IsSuccess) _logger.Warn($"Échec métier {operation} : {result.ErrorMessage}");
            return result;
        }

        /// <summary>
        /// Sends body as the POST payload to controller/action. The cancellation token defaults to
        /// none when a caller omits it.
        /// </summary>
        private async Task<ApiResult<T>> PostRouteAsync<T>(string controller, string action, object body, string operation, CancellationToken cancelToken = default)
            => LogOnFailure(await PostAsync<T>(Routes.Combine(controller, action), body, cancelToken), operation);

        private async Task<ApiResult<T>> PostQueryRouteAsync<T>(string controller, string action, Dictionary<string, object> queryParams, string operation, CancellationToken cancelToken = default)
            => LogOnFailure(await PostAsync<T>(Routes.Combine(controller, action), queryParams, cancelToken), operation);

        /// <summary>
        /// Each dictionary key becomes a query parameter name, with the value as its value.
        /// </summary>
        private async Task<ApiResult<T>> GetRouteAsync<T>(string controller, string action, Dictionary<string, object> queryParams, string operation, CancellationToken cancelToken = default)
            => LogOnFailure(await GetAsync<T>(Routes.Combine(controller, action), queryParams, cancelToken), operation);

        #region Company
        /// <summary>
        /// Returns the server's search response as it is, with no mapping.
        /// </summary>
        public async Task<ApiResult<CompanySearchResponse?>> Companies_SearchAsync(CompanySearchRequest searchRequest, CancellationToken cancelToken = default)
            => await PostRouteAsync<CompanySearchResponse?>(Routes.CompanyController, Routes.CompaniesSearch, searchRequest, nameof(Companies_SearchAsync), cancelToken);

        /// <summary>
        /// Le serveur lit l'utilisateur dans le jeton ; le corps attendu est une UserSearchRequest.
        /// </summary>
        public async Task<ApiResult<CompanySearchResponse?>> CurrentUser_CompaniesSearchAsync(CancellationToken cancelToken = default)
            => await PostRouteAsync<CompanySearchResponse?>(Routes.UserController, Routes.CurrentUser_CompaniesSearch, new UserSearchRequest(), nameof(CurrentUser_CompaniesSearchAsync), cancelToken);

        /// <summary>
        /// The query key comes from nameof(companyId), so the server receives "companyId". Renaming
        /// the method parameter changes the key that is sent.
        /// </summary>
        public async Task<ApiResult<BAppCompanyToEdit?>> Company_GetForEditAsync(int companyId)
            => MapResult<AppCompanyToEdit, BAppCompanyToEdit?>(await GetRouteAsync<AppCompanyToEdit>(Routes.CompanyController, Routes.Company_GetForEdit, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(Company_GetForEditAsync)} (id={companyId})"));

        /// <summary>
        /// The editable model is adapted to AppCompanyToEdit before sending. The int the server
        /// returns is passed back without change.
        /// </summary>
        public async Task<ApiResult<int?>> Company_EditAsync(BAppCompanyToEdit company)
            => await PostRouteAsync<int?>(Routes.CompanyController, Routes.Company_Edit, company.Adapt<AppCompanyToEdit>(), nameof(Company_EditAsync));
        #endregion

        #region CompanyReport
        /// <summary>
        /// This method does not use PostRouteAsync, because it unwraps the response's Items into
        /// the editable list before the result is logged.
        /// </summary>
        public async Task<ApiResult<List<BAppCompanyReportToEdit>?>> CompanyReports_SearchAsync(CompanyReportSearchRequest request, CancellationToken cancelToken = default)
        {
            // The search response type is not nullable here. The null checks on Data and Items
            // below still apply.
            var result = await PostAsync<CompanyReportSearchResponse>(Routes.Combine(Routes.CompanyController, Routes.CompanyReportsSearch), request, cancelToken);
            // Data is null when the response or its Items is null. An empty Items list adapts to
            // an empty list.
            return LogOnFailure(new ApiResult<List<BAppCompanyReportToEdit>?>
            {
                IsSuccess = result.IsSuccess,
                StatusCode = result.StatusCode,
                ErrorMessage = result.ErrorMessage,
                Data = result.Data?.Items?.Adapt<List<BAppCompanyReportToEdit>>()
            }, nameof(CompanyReports_SearchAsync));
        }

        /// <summary>
        /// reportType is sent as its short value, not as its name, which matches the short
        /// ReportType of AppCompanyReportToList.
        /// </summary>
        public async Task<ApiResult<BAppCompanyReportToEdit?>> CompanyReport_GetForEditAsync(int companyId, DocumentType reportType)
            => MapResult<AppCompanyReportToEdit, BAppCompanyReportToEdit?>(await GetRouteAsync<AppCompanyReportToEdit>(Routes.CompanyController, Routes.CompanyReport_GetForEdit, new Dictionary<string, object> { [nameof(companyId)] = companyId, [nameof(reportType)] = (short)reportType }, $"{nameof(CompanyReport_GetForEditAsync)} (companyId={companyId}, type={reportType})"));

        public async Task<ApiResult<bool>> CompanyReport_EditAsync(BAppCompanyReportToEdit report)
        {
            // This call takes no cancellation token and calls PostAsync directly, so it is logged
            // only through the LogOnFailure below.
            var result = await PostAsync<bool>(Routes.Combine(Routes.CompanyController, Routes.CompanyReport_Edit), report.Adapt<AppCompanyReportToEdit>());
            // Le serveur répond Ok() sans corps : le succès de l'appel est le résultat.
            result.Data = result.IsSuccess;
            return LogOnFailure(result, nameof(CompanyReport_EditAsync));
        }
        #endregion

        #region CompanyRIB
        /// <summary>
        /// The company id is wrapped in a CompanyRIBSearchRequest body. The log label carries the
        /// company id.
        /// </summary>
        public async Task<ApiResult<CompanyRIBSearchResponse?>> Rib_SearchAsync(int companyId)
            => LogOnFailure(await PostAsync<CompanyRIBSearchResponse?>(Routes.Combine(Routes.CompanyController, Routes.CompanyRIBsSearch),
                new CompanyRIBSearchRequest { CompanyId = companyId }), $"{nameof(Rib_SearchAsync)} (companyId={companyId})");

        /// <summary>
        /// The query key is the literal "companyRIBId" and not nameof(id), because the server reads
        /// that name while the parameter here is called id.
        /// </summary>
        public async Task<ApiResult<BAppCompanyRIBToEdit?>> Rib_GetForEditAsync(int id)
            => MapResult<AppCompanyRIBToEdit, BAppCompanyRIBToEdit?>(await GetRouteAsync<AppCompanyRIBToEdit>(Routes.CompanyController, Routes.CompanyRIB_GetForEdit, new Dictionary<string, object> { ["companyRIBId"] = id }, $"{nameof(Rib_GetForEditAsync)} (id={id})"));

        public async Task<ApiResult<int?>> Rib_EditAsync(BAppCompanyRIBToEdit rib)
            => await PostRouteAsync<int?>(Routes.CompanyController, Routes.CompanyRIB_Edit, rib.Adapt<AppCompanyRIBToEdit>(), nameof(Rib_EditAsync));

        /// <summary>
        /// Convertit chaque RIB de la liste ; une ligne qui ne se convertit pas donne null.
        /// </summary>
        public List<BAppCompanyRIBToEdit?> TryMapRibsList(List<AppCompanyRIBToList> ribs)
            => ribs?.Select(rib => TryMap<AppCompanyRIBToList, BAppCompanyRIBToEdit>(rib, nameof(TryMapRibsList))).ToList() ?? [];

        /// <summary>
        /// A null source gives null without calling Adapt. Any exception from Adapt is logged and
        /// turned into null, so one bad row does not stop the rest of the list. The list keeps its
        /// length and order.
        /// </summary>
        private TDest? TryMap<TSource, TDest>(TSource source, string operation) where TDest : class
        {
            try
            {
                return source?.Adapt<TDest>();
            }
            catch (Exception ex)
            {
                // The error log names the calling operation only and not the failing row.
                _logger.Error(ex, $"{operation} : conversion impossible.");
                return null;
            }
        }
        #endregion

        #region Numbering
        /// <summary>
        /// Numbering, like UserGroup below, follows the same pattern: Search returns the server
        /// response as it is, GetForEdit maps it to the editable model, and Edit adapts that model
        /// back before posting.
        /// </summary>
        public async Task<ApiResult<NumberingSearchResponse?>> Numbering_Search(NumberingSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<NumberingSearchResponse?>(Routes.NumberingController, Routes.Numbering_Search, searchRequest, nameof(Numbering_Search), cancelToken);

        public async Task<ApiResult<BAppNumberingToEdit?>> Numbering_GetForEdit(int numberingId)
            => MapResult<AppNumberingToEdit, BAppNumberingToEdit?>(await GetRouteAsync<AppNumberingToEdit>(Routes.NumberingController, Routes.Numbering_GetForEdit, new Dictionary<string, object> { [nameof(numberingId)] = numberingId }, $"{nameof(Numbering_GetForEdit)} (id={numberingId})"));

        public async Task<ApiResult<int?>> Numbering_Edit(BAppNumberingToEdit numbering)
            => await PostRouteAsync<int?>(Routes.NumberingController, Routes.Numbering_Edit, numbering.Adapt<AppNumberingToEdit>(), nameof(Numbering_Edit));
        #endregion

        #region UserGroup
        /// <summary>
        /// The cancellation token is required here, while the Company and report searches make it
        /// optional.
        /// </summary>
        public async Task<ApiResult<UserGroupSearchResponse?>> UserGroups_Search(UserGroupSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<UserGroupSearchResponse?>(Routes.UserGroupController, Routes.UserGroupsSearch, searchRequest, nameof(UserGroups_Search), cancelToken);

        public async Task<ApiResult<BAppUserGroupToEdit?>> UserGroup_GetForEdit(int userGroupId)
            => MapResult<AppUserGroupToEdit, BAppUserGroupToEdit?>(await GetRouteAsync<AppUserGroupToEdit>(Routes.UserGroupController, Routes.UserGroup_GetForEdit, new Dictionary<string, object> { [nameof(userGroupId)] = userGroupId }, $"{nameof(UserGroup_GetForEdit)} (id={userGroupId})"));

        public async Task<ApiResult<int?>> UserGroup_Edit(BAppUserGroupToEdit userGroup)
            => await PostRouteAsync<int?>(Routes.UserGroupController, Routes.UserGroup_Edit, userGroup.Adapt<AppUserGroupToEdit>(), nameof(UserGroup_Edit));
        #endregion

        #region Security
        /// <summary>
        /// The caller gets only Data. The status code and error message are visible only through
        /// the warning logged by LogOnFailure.
        /// </summary>
        public async Task<long?> Security_GetUserRightsAsync(int userId, int companyId)
        {
            var result = LogOnFailure(await GetAsync<long?>(Routes.Combine(Routes.UserController, Routes.UserGetRights),
                new Dictionary<string, object> { [nameof(userId)] = userId, [nameof(companyId)] = companyId }),
                $"{nameof(Security_GetUserRightsAsync)} (userId={userId}, companyId={companyId})");
            return result.Data;
        }

        /// <summary>
        /// Les mots de passe partent chiffrés par une clé RSA à usage unique demandée au serveur,
        /// comme pour l'authentification.
        /// </summary>
        public async Task<bool> CurrentUser_UpdatePasswordAsync(string oldPassword, string newPassword, CancellationToken cancelToken)
        {
            // A missing key means the key request failed. In that case the method returns false
            // before any password is encrypted or sent.
            var pubKey = await GetRsaKeyAsync(cancelToken);
            if (pubKey == null) return false;
            // The RSA instance is built from the key string sent by the server. The using
            // declaration disposes it when the method ends.
            using var rsa = RSAHelper.BuildFromXmlString(pubKey);
            // The public key string goes into the request together with both encrypted passwords.
            var request = new UpdatePasswordRequest(pubKey, RSAHelper.Encrypt<string>(rsa, oldPassword), RSAHelper.Encrypt<string>(rsa, newPassword));
            var result = await PostRouteAsync<bool>(Routes.UserController, Routes.CurrentUser_UpdatePassword, request, nameof(CurrentUser_UpdatePasswordAsync), cancelToken);
            // Returns true only when the call succeeded and the server answered true. A failed
            // call or a false answer both give false.
            return result.IsSuccess && result.Data;
        }

        /// <summary>
        /// Uses the same key-then-encrypt flow as CurrentUser_UpdatePasswordAsync, but with a
        /// single temporary password and the id of the target user.
        /// </summary>
        public async Task<bool> ResetPasswordForUser(int userId, string tempPassword, CancellationToken cancelToken)
        {
            var pubKey = await GetRsaKeyAsync(cancelToken);
            if (pubKey == null) return false;
            using var rsa = RSAHelper.BuildFromXmlString(pubKey);
            var request = new ResetPasswordRequest(pubKey, userId, RSAHelper.Encrypt<string>(rsa, tempPassword));
            var result = await PostRouteAsync<bool>(Routes.UserController, Routes.AdminResetPasswordForUser, request, $"{nameof(ResetPasswordForUser)} (id={userId})", cancelToken);
            return result.IsSuccess && result.Data;
        }

        private async Task<string?> GetRsaKeyAsync(CancellationToken cancelToken)
        {
            try
            {
                // Calls _http directly, so this request bypasses LogOnFailure. The response body
                // must be a JSON string.
                return await _http.GetFromJsonAsync<string>(Routes.Combine(Routes.SecurityController, Routes.SecurityGetRSAKey), cancelToken);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is caught and turned into null. JSON read errors and
                // cancellation propagate to the password methods.
                _logger.Error(ex, "Clé RSA non récupérée.");
                return null;
            }
        }
        #endregion
    }
}
