using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Fenvanex.Framework.Net.Data.Core;
using Microsoft.Extensions.Options;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.WebApi.Core.Extensions;
using Fenvanex.Framework.Net.WebApi.Core.Cache;
using Fenvanex.Framework.Net.WebApi.Core.Services;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    /// <summary>
    /// Derives from FenvanexBaseController, not the Authorized base used by the company controller;
    /// routes sit under "filecontroller".
    /// </summary>
    [Route("filecontroller")]
    public abstract class FenvanexFileController<TAuthenticatedUser, TSettings> : FenvanexBaseController<TAuthenticatedUser, TSettings>
                                                                              where TAuthenticatedUser : AuthenticatedUserBase
                                                                              where TSettings : WebApiSettingsBase, new()
    {
        protected readonly ICacheManager _cacheManager;
        protected readonly AppFileService<TAuthenticatedUser, TSettings>  _fileService;

        protected FenvanexFileController
        (
            IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager,
            ICacheManager cacheManager,
            AppFileService<TAuthenticatedUser, TSettings> fileService
        ) : base(logger, settings, dataRepository, tokenManager)
        {
            _cacheManager = cacheManager;
            _fileService = fileService;
        }


        #region FileUpload
        /// <summary>
        /// Upload a file as binary stream.
        /// </summary>
        [HttpPost("fileupload")]
        [DisableRequestSizeLimit]
        public virtual async Task<ActionResult<FileUploadResponse>> UploadAsync(CancellationToken cancelToken)
        {
            // Récupération des infos depuis les headers standard
            var info = Request.Headers.ToFileUploadRequest();

            // Gestion de la sécurité de la clé AES
            string? symmetricPrivateKey = null;
            // The RSA public key header doubles as the cache key for the private key. Without that
            // header the upload goes on with a null private key.
            if (!string.IsNullOrWhiteSpace(info.RSAPublicKey))
            {
                // 1. On récupère la clé privée associée à cette clé publique dans le cache
                symmetricPrivateKey = _cacheManager.Get<string>(info.RSAPublicKey);

                // Rejecting here returns 410 before Request.Body is read, so nothing reaches the
                // file service. Because the entry is removed after one successful lookup, a second
                // upload with the same public key also lands here.
                if (string.IsNullOrWhiteSpace(symmetricPrivateKey))
                {
                    // Si la clé n'est plus là (timeout ou attaque), on rejette
                    return StatusCode(StatusCodes.Status410Gone, "Clé expirée");
                }

                // 2. On supprime la clé privée immédiatement (Usage Unique / Single Use)
                _cacheManager.Remove(info.RSAPublicKey, false);
            }

            // Délégation au service
            var (finalFileId, checksum) = await _fileService.ReceiveStreamAsync(
                Request.Body,
                info.OriginalFileName,
                symmetricPrivateKey,
                info.AESKey,
                info.AESIV
            );

            // FileGUID and FileHash are exactly the id and checksum the service reported for the
            // stored stream.
            return Ok(new FileUploadResponse { FileGUID = finalFileId, FileHash = checksum });
        }
        #endregion

        [HttpPost("appfilesave")]
        public virtual async Task<ActionResult<AppFile_SaveResponse>> AppFile_SaveAsync(AppFile_SaveRequest request)
        {
            // There is no try/catch here, unlike the company actions, so service exceptions
            // propagate to the pipeline.
            var fileSaveResponse = await _fileService.AppFile_SaveAsync(request);

            return Ok(fileSaveResponse);
        }

        #region FileDownload
        /// <summary>
        /// Télécharge un fichier.
        /// Logique : Déchiffre -> Sauvegarde Temp -> Stream -> Suppression Temp
        /// </summary>
        [HttpPost("appfiledownload")]
        public virtual async Task AppFile_DownloadAsync(
            [FromBody] AppFile_DownloadRequest req)
        {
            // 1. Appel du service (qui fait le déchiffrement et le stockage temp)
            // tempPath = l'endroit sur le disque où le fichier est déchiffré
            (var tempPath, var metadata) = await _fileService.PrepareDownloadTempFileAsync(
                req.AppFileId, req.RSAPublicKey, req.AESKeySize);

            // The try starts only after the temp file exists. If PrepareDownloadTempFileAsync
            // throws, nothing here cleans up.
            try
            {
                // Headers must be set before the first write to Response.Body, because they are
                // sent once the body starts. They cannot move after the copy.
                Response.Headers.Append("X-Original-File-Length", metadata.FinalLength.ToString());
                Response.Headers.Append("X-File-Hash", metadata.Checksum);

                // Ajout des headers AES si chiffré
                if (metadata.CipheredAESKey != null)
                {
                    // The AES headers are added only when CipheredAESKey is set.
                    Response.Headers.Append("X-AES-Key", metadata.CipheredAESKey);
                    Response.Headers.Append("X-AES-IV", metadata.AESIV);
                    Response.Headers.Append("X-AES-Key-Size", metadata.AESKeySize.ToString());
                }

                Response.ContentType = "application/octet-stream";

                // 2. Ouverture du stream sur le fichier TEMPORAIRE (jamais le fichier original)
                using (var fs = new FileStream(tempPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    await fs.CopyToAsync(Response.Body);
                }
            }
            finally
            {
                // Runs whether the copy completes or fails, including a client disconnect
                // mid-stream, so the decrypted temp copy does not stay on disk.
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }
        #endregion
    }
}
