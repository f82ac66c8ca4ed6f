/*
 * Copies a FileUploadRequest onto the outgoing request headers as custom X- headers: the file
 * name, the AES key size, key and IV, the RSA public key and the file hash. The document type
 * header is added only when an id is present.
 */
using System.Net.Http.Headers;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace Fenvanex.Framework.Net.UI.Core.Extensions;

public static class FileUploadExtensions
{
    /// <summary>
    /// Injecte l'intégralité des en-têtes HTTP de sécurité et de chiffrement dans la requête.
    /// </summary>
    public static void SetFileUploadHeaders(this HttpRequestHeaders headers, FileUploadRequest request)
    {
        headers.Add("X-File-Name", request.OriginalFileName);
        headers.Add("X-AES-Key-Size", request.AESKeySize?.ToString());

        headers.Add("X-AES-Key", request.AESKey);
        headers.Add("X-AES-IV", request.AESIV);
        headers.Add("X-RSA-Public-Key", request.RSAPublicKey);
        
        headers.Add("X-File-Hash", request.FileHash);

        
        // When DocumentTypeId has no value, the X-Document-Type-Id header is left out entirely
        // rather than sent empty.
        if (request.DocumentTypeId.HasValue)
        {
            headers.Add("X-Document-Type-Id", request.DocumentTypeId.Value.ToString());
        }
    }
}
