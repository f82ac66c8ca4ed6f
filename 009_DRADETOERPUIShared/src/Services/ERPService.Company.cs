/*
 * Removes a file or a report attached to a company by sending GET requests under the "company"
 * route, with both identifiers passed as query values rather than in a request body. Each method
 * logs a warning when the result is not successful and returns the ApiResult unchanged.
 */
using System.Collections.Generic;
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        public async Task<ApiResult<DeleteResult?>> CompanyAppFile_DeleteAsync(int companyId, int appFileId)
        {
            // The dictionary keys come from nameof, so renaming a parameter also changes the name
            // the server receives.
            var result = await GetAsync<DeleteResult?>(
                Routes.Combine("company", "companyappfile/delete"),
                new Dictionary<string, object?> { [nameof(companyId)] = companyId, [nameof(appFileId)] = appFileId },
                CancellationToken.None);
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
            // The log message shows the enum's name for reportType, while the request itself
            // carried the numeric value.
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier CompanyReport_DeleteAsync (companyId={companyId}, type={reportType}) : {result.ErrorMessage}");
            return result;
        }
    }
}
