/*
 * Deletes one application file by sending its id as the "appFileId" query value in a GET request
 * under "filecontroller", and logs a warning with the id when the result is unsuccessful.
 */
using System.Collections.Generic;
using Fenvanex.Framework.Net.Core;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        /// <summary>
        /// Supprime un fichier d'un AppFile métier.
        /// </summary>
        public async Task<ApiResult<DeleteResult?>> AppFile_DeleteAsync(int appFileId)
        {
            // The ApiResult is returned as received, so the caller must check IsSuccess itself.
            var result = await GetAsync<DeleteResult?>(
                Routes.Combine("filecontroller", "erpfile/delete"),
                new Dictionary<string, object?> { [nameof(appFileId)] = appFileId },
                CancellationToken.None);
            if (!result.IsSuccess)
                _logger.Warn($"Échec métier AppFile_DeleteAsync (id={appFileId}) : {result.ErrorMessage}");
            return result;
        }
    }
}
