using System.Collections.Generic;
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Mapster;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        /// <summary>
        /// Both ids travel as query parameters named by nameof, so renaming either parameter
        /// changes what the backend receives.
        /// </summary>
        public async Task<ApiResult<DeleteResult?>> CompanyAppFile_DeleteAsync(int companyId, int appFileId)
        {
            var result = await GetAsync<DeleteResult?>(
                Routes.Combine("company", "companyappfile/delete"),
                new Dictionary<string, object?> { [nameof(companyId)] = companyId, [nameof(appFileId)] = appFileId },
                CancellationToken.None);
            // This warning omits both ids, unlike the other deletes, so it cannot tell which file
            // failed.
            if (!result.IsSuccess)
                _logger.Warn("Échec métier delete Company: " + result.ErrorMessage);
            return result;
        }

        public async Task<ApiResult<DeleteResult?>> CompanyReport_DeleteAsync(int companyId, DocumentType reportType)
        {
            // The server reads reportType as a number, so the enum goes out as its short value.
            var result = await GetAsync<DeleteResult?>(
                Routes.Combine("company", "companyreportdelete"),
                new Dictionary<string, object?> { [nameof(companyId)] = companyId, [nameof(reportType)] = (short)reportType },
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier CompanyReport_DeleteAsync (companyId={companyId}, type={reportType}) : {result.ErrorMessage}");
            return result;
        }

        // ---- Paramètres société (Chorus, Factur-X, facturation) ----

        public Task<ApiResult<CompanyChorusSettingsToEdit?>> CompanyChorusSettings_GetAsync(int companyId)
            => Get<CompanyChorusSettingsToEdit?>(R.CompanyController, R.CompanyChorusSettings_Get, new() { [nameof(companyId)] = companyId });

        public Task<ApiResult<bool>> CompanyChorusSettings_EditAsync(CompanyChorusSettingsToEdit settings)
            => Post<bool>(R.CompanyController, R.CompanyChorusSettings_Edit, settings);

        public Task<ApiResult<CompanyFacturXSettingsToEdit?>> CompanyFacturXSettings_GetAsync(int companyId)
            => Get<CompanyFacturXSettingsToEdit?>(R.CompanyController, R.CompanyFacturXSettings_Get, new() { [nameof(companyId)] = companyId });

        public Task<ApiResult<bool>> CompanyFacturXSettings_EditAsync(CompanyFacturXSettingsToEdit settings)
            => Post<bool>(R.CompanyController, R.CompanyFacturXSettings_Edit, settings);

        public Task<ApiResult<BCompanyFacturationSettingsToEdit?>> CompanyFacturationSettings_GetAsync(int companyId)
            => GetForEdit<CompanyFacturationSettingsToEdit, BCompanyFacturationSettingsToEdit>(R.CompanyController, R.CompanyFacturationSettings_Get, new() { [nameof(companyId)] = companyId });

        public Task<ApiResult<bool>> CompanyFacturationSettings_EditAsync(BCompanyFacturationSettingsToEdit settings)
            => Post<bool>(R.CompanyController, R.CompanyFacturationSettings_Edit, settings.Adapt<CompanyFacturationSettingsToEdit>());

        // ---- Fichiers de la société ----

        public Task<ApiResult<CompanyFileSearchResponse?>> CompanyAppFile_SearchAsync(CompanyFileSearchRequest searchRequest, CancellationToken cancelToken = default)
            => Post<CompanyFileSearchResponse?>(R.CompanyController, R.CompanyAppFile_Search, searchRequest, cancelToken);

        public Task<ApiResult<BCompanyAppFileToEdit?>> CompanyAppFile_GetForEditAsync(int companyId, int appFileId)
            => GetForEdit<CompanyAppFileToEdit, BCompanyAppFileToEdit>(R.CompanyController, R.CompanyAppFile_GetForEdit, new() { [nameof(companyId)] = companyId, [nameof(appFileId)] = appFileId });

        public async Task<ApiResult<int?>> CompanyAppFile_EditAsync(BCompanyAppFileToEdit companyAppFile)
            => Select(await Post<CompanyAppFile_EditResponse>(R.CompanyController, R.CompanyAppFile_Edit,
                new CompanyAppFile_EditRequest { CompanyAppFile = companyAppFile.Adapt<CompanyAppFileToEdit>() }), d => d.AppFileId);

        public async Task<ApiResult<int?>> CompanyAppFile_AddAsync(BCompanyAppFileToEdit file, string tempFileGUID)
            => Select(await Post<CompanyAppFile_AddResponse>(R.CompanyController, R.CompanyAppFile_Add,
                new CompanyAppFile_AddRequest { CompanyAppFile = file.Adapt<CompanyAppFileToEdit>(), TempFileGUID = tempFileGUID }), d => d.AppFileId);
    }
}
