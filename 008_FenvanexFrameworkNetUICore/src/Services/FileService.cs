/*
 * Uploads and downloads files through the server's file controller, built on the shared API
 * plumbing. UploadAsync hashes the file, can wrap a fresh AES key with a server RSA key, then
 * streams the file with progress reports and returns the reply as an ApiResult. AppFile_SaveAsync
 * records an uploaded file and keeps only its new id. DownloadAsync streams the response to disk
 * and decrypts it when a wrapped key comes back; unlike the other methods, it throws on a failed
 * status.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using MapsterMapper;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    /// <summary>
    /// Transfert de fichiers avec le FileController du serveur. Chiffré, l'envoi passe en AES avec une
    /// clé chiffrée par la clé RSA publique du serveur ; la réception, en AES avec une clé chiffrée par
    /// une clé RSA propre au téléchargement.
    /// </summary>
    public abstract class FileService<TAuthenticatedUser> : ApiService<TAuthenticatedUser>, IFileService
        where TAuthenticatedUser : AuthenticatedUserBase
    {
        /// <summary>
        /// Chunk size for streaming in both directions; progress is reported once per chunk.
        /// </summary>
        private const int BufferSize = 81920;
        /// <summary>
        /// AES key size in bits, sent to the server in both directions.
        /// </summary>
        private const int AesKeySize = 256;
        protected readonly IMapper _mapper;

        protected FileService(IHttpClientFactory factory, AccountStoreBase<TAuthenticatedUser> accountStore, IAppLogger logger, IMapper mapper)
            : base(factory, accountStore, logger)
        {
            _mapper = mapper;
        }

        public virtual async Task<ApiResult<FileUploadResponse>> UploadAsync(string fileName, IProgress<double> progress, bool uploadCyphered = false, CancellationToken cancelToken = default)
        {
            try
            {
                // The whole file is read once for its MD5 hash before anything is sent, and the
                // name is percent-escaped.
                var info = new FileUploadRequest
                {
                    OriginalFileName = Uri.EscapeDataString(Path.GetFileName(fileName)),
                    FileHash = await Hasher.GetMd5HashFromPathAsync(fileName, cancelToken)
                };

                ICryptoTransform? encryptor = null;
                if (uploadCyphered)
                {
                    // La clé publique est à usage unique : le serveur retrouve par elle sa clé privée.
                    var pubKey = await _http.GetFromJsonAsync<string>(Routes.Combine(Routes.SecurityController, Routes.SecurityGetRSAKey), cancelToken);
                    // The AES key is wrapped with the returned RSA key, while the IV travels
                    // alongside as plain base64.
                    using var rsa = RSAHelper.BuildFromXmlString(pubKey);
                    using var aes = Aes.Create();
                    aes.KeySize = AesKeySize;
                    aes.GenerateKey();
                    aes.GenerateIV();
                    info.RSAPublicKey = pubKey;
                    info.AESKeySize = AesKeySize;
                    info.AESKey = RSAHelper.Encrypt<string>(rsa, aes.Key);
                    info.AESIV = Convert.ToBase64String(aes.IV);
                    encryptor = aes.CreateEncryptor();
                }

                // Progress example: 40960 bytes sent of 163840 reports 25; an empty file has a
                // total of 0 and reports 100.
                using var request = new HttpRequestMessage(HttpMethod.Post, Routes.Combine(Routes.FileController, Routes.FileUpload))
                {
                    Content = new ProgressableStreamContent(File.OpenRead(fileName), encryptor, BufferSize,
                        (sent, total) => progress?.Report(total == 0 ? 100 : sent * 100.0 / total))
                };
                // The upload info goes on the request headers; the body carries only the file
                // bytes.
                request.Headers.SetFileUploadHeaders(info);

                using var response = await _http.SendAsync(request, cancelToken);
                var result = new ApiResult<FileUploadResponse> { StatusCode = (int)response.StatusCode, IsSuccess = response.IsSuccessStatusCode };
                if (result.IsSuccess)
                    result.Data = await response.Content.ReadFromJsonAsync<FileUploadResponse>(_jsonOptions, cancelToken);
                else
                {
                    result.ErrorMessage = await response.Content.ReadAsStringAsync(cancelToken);
                    // Failures are logged here with the file name, status and body, whereas
                    // SendAsync leaves logging to the caller.
                    _logger.Warn($"Échec de l'envoi de {fileName} : {result.StatusCode} - {result.ErrorMessage}");
                }
                return result;
            }
            catch (OperationCanceledException) when (cancelToken.IsCancellationRequested)
            {
                // Only this token's cancellation and HttpRequestException become failed results;
                // other exceptions, such as a missing file or an unreadable reply, reach the
                // caller.
                return ApiResult<FileUploadResponse>.Failure("Envoi annulé.", 499);
            }
            catch (HttpRequestException ex)
            {
                _logger.Error(ex, "Serveur API injoignable.");
                return ApiResult<FileUploadResponse>.Failure("Le serveur est indisponible.", 503);
            }
        }

        public virtual async Task<ApiResult<int?>> AppFile_SaveAsync(AppFile_SaveRequest request)
        {
            var result = await PostAsync<AppFile_SaveResponse>(Routes.Combine(Routes.FileController, Routes.AppFile_Save), request);
            // Copies the status, success flag and error text, and keeps only AppFileId; Data is
            // null when the call failed or the reply was empty.
            return new ApiResult<int?> { IsSuccess = result.IsSuccess, StatusCode = result.StatusCode, ErrorMessage = result.ErrorMessage, Data = result.Data?.AppFileId };
        }

        public virtual async Task DownloadAsync(int appFileId, bool downloadCyphered, string savePath, IProgress<double> progress)
        {
            var downloadRequest = new AppFile_DownloadRequest { AppFileId = appFileId };
            RSA? rsa = null;
            if (downloadCyphered)
            {
                // A new 2048-bit pair is made for each download; the private key stays local to
                // unwrap the AES key sent back.
                RSAHelper.CreateNewKeys(out string publicKey, out string privateKey, 2048);
                rsa = RSAHelper.BuildFromXmlString(privateKey);
                downloadRequest.RSAPublicKey = publicKey;
                downloadRequest.AESKeySize = AesKeySize;
            }

            using var request = new HttpRequestMessage(HttpMethod.Post, Routes.Combine(Routes.FileController, Routes.AppFile_Download))
            {
                Content = JsonContent.Create(downloadRequest)
            };
            // ResponseHeadersRead lets the body stream to disk instead of being buffered, and
            // EnsureSuccessStatusCode throws HttpRequestException on a failed status.
            using var response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            // A missing or non-numeric length header gives a total of 0, and then every chunk
            // reports 100.
            long total = long.TryParse(Header(response, AppFile_DownloadHeaders.OriginalFileLength), out var length) ? length : 0;
            await using var source = await response.Content.ReadAsStreamAsync();
            Stream input = source;
            using var aes = Aes.Create();
            var cipheredKey = Header(response, AppFile_DownloadHeaders.AESKey);
            // Disposes the RSA key when the method ends; it is null when no encryption was asked
            // for, which using allows.
            using var _ = rsa;
            // Decryption happens only when encryption was asked for and the server returned a
            // wrapped key; otherwise the bytes are written as received.
            if (rsa != null && !string.IsNullOrEmpty(cipheredKey))
            {
                aes.Key = RSAHelper.Decrypt<byte[]>(rsa, cipheredKey);
                aes.IV = Convert.FromBase64String(Header(response, AppFile_DownloadHeaders.AESIV)!);
                input = new CryptoStream(source, aes.CreateDecryptor(), CryptoStreamMode.Read);
            }

            await using (input)
            await using (var output = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[BufferSize];
                long received = 0;
                int read;
                while ((read = await input.ReadAsync(buffer)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read));
                    // La longueur annoncée est celle du flux transmis (chiffré le cas échéant).
                    received += read;
                    // Example: 81920 bytes received of 327680 reports 25; Math.Min holds the value
                    // at 100 if more bytes arrive than were announced.
                    progress?.Report(total == 0 ? 100 : Math.Min(100, received * 100.0 / total));
                }
            }
        }

        /// <summary>
        /// First value of the named response header, or null when the header is absent.
        /// </summary>
        private static string? Header(HttpResponseMessage response, string name)
            => response.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;
    }
}
