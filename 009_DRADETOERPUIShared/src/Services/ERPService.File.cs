using System.Collections.Generic;
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Model.Service;
using Mapster;
using System.Diagnostics;
using System.Net.Http.Json;
using static DRADETO.ERP.Shared.Model.Enums.Enums;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        /// <summary>
        /// Supprime un fichier d'un AppFile métier.
        /// </summary>
        public async Task<ApiResult<DeleteResult?>> AppFile_DeleteAsync(int appFileId)
        {
            // Sent as a GET with the id in the query string, unlike the article and client
            // deletes, which post a DeleteRequest body; the key name comes from nameof, so
            // renaming the parameter changes the query key.
            var result = await GetAsync<DeleteResult?>(
                Routes.Combine("filecontroller", "erpfile/delete"),
                new Dictionary<string, object?> { [nameof(appFileId)] = appFileId },
                CancellationToken.None);
            // A failed result is logged, not thrown, so callers must check IsSuccess themselves.
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier AppFile_DeleteAsync (id={appFileId}) : {result.ErrorMessage}");
            return result;
        }

        public Task<ApiResult<FileSearchResponse?>> ERPAppFile_Search(FileSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<FileSearchResponse?>(R.FileController, R.ERPFile_Search, searchRequest, cancelToken);

        public Task<ApiResult<BERPAppFileToEdit?>> ERPAppFile_GetForEdit(int appFileId)
            => GetForEdit<ERPAppFileToEdit, BERPAppFileToEdit>(R.FileController, R.ERPFile_GetForEdit, new() { [nameof(appFileId)] = appFileId });

        public async Task<ApiResult<int?>> ERPAppFile_AddAsync(BERPAppFileToEdit file, string tempFileGUID, FileLinkType? fileLinkType, int? linkTableId)
            => Select(await Post<ERPAppFile_AddResponse>(R.FileController, R.ERPFile_Add, new ERPAppFile_AddRequest
            { ErpAppFile = file.Adapt<ERPAppFileToEdit>(), TempFileGUID = tempFileGUID, FileLinkType = fileLinkType, LinkTableId = linkTableId }), d => d.AppFileId);

        public async Task<ApiResult<int?>> ERPAppFile_UpdateAsync(BERPAppFileToEdit file, FileLinkType? fileLinkType, int? linkTableId)
            => Select(await Post<ERPAppFile_UpdateResponse>(R.FileController, R.ERPFile_Update, new ERPAppFile_UpdateRequest
            { ErpAppFile = file.Adapt<ERPAppFileToEdit>(), FileLinkType = fileLinkType, LinkTableId = linkTableId }), d => d.AppFileId);

        /// <summary>
        /// Télécharge le contenu (non chiffré) d'un fichier par le contrôleur de fichiers du framework,
        /// qui répond en flux brut (application/octet-stream) et non en JSON.
        /// </summary>
        public async Task<ApiResult<byte[]?>> AppFile_DownloadByIdAsync(int appFileId)
        {
            try
            {
                using var response = await _http.PostAsJsonAsync(Routes.Combine(R.FileController, R.AppFile_Download), new AppFile_DownloadRequest { AppFileId = appFileId });
                if (response.IsSuccessStatusCode)
                    return ApiResult<byte[]?>.Ok(await response.Content.ReadAsByteArrayAsync());
                return LogOnFailure(ApiResult<byte[]?>.Failure(await response.Content.ReadAsStringAsync(), (int)response.StatusCode), nameof(AppFile_DownloadByIdAsync));
            }
            catch (HttpRequestException ex)
            {
                _logger.Error(ex, "Serveur API injoignable.");
                return ApiResult<byte[]?>.Failure("Le serveur est indisponible.", 503);
            }
        }

        /// <summary>
        /// Écrit les octets dans le dossier temporaire et les ouvre avec l'application associée du système.
        /// </summary>
        public void OpenByteArrayAsPdf(string fileName, byte[] data)
        {
            try
            {
                var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName));
                System.IO.File.WriteAllBytes(path, data);
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Ouverture du fichier {fileName} impossible");
            }
        }

        public async Task<ApiResult<bool>> DownloadAndOpenFileAsync(int appFileId, string fileName = "", string extension = ".pdf")
        {
            var result = await AppFile_DownloadByIdAsync(appFileId);
            if (result.IsSuccess && result.Data != null)
            {
                extension = "." + extension.TrimStart('.');
                var name = string.IsNullOrWhiteSpace(fileName) ? appFileId.ToString() : fileName;
                OpenByteArrayAsPdf(name.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? name : name + extension, result.Data);
            }
            return Select(result, d => d != null);
        }
    }
}
