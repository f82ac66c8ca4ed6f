using Fenvanex.Framework.Net.Core.Model.Service;
using Microsoft.AspNetCore.Http;

namespace Fenvanex.Framework.Net.WebApi.Core.Extensions;

/// <summary>
/// Extensions pour extraire une <see cref="FileUploadRequest"/> depuis les headers HTTP d'une requête.
/// </summary>
public static class FileUploadExtensions
{
    /// <summary>
    /// Extrait les métadonnées de la requête depuis les headers HTTP.
    /// </summary>
    /// <param name="headers">Headers de la requête HTTP entrante.</param>
    /// <returns><see cref="FileUploadRequest"/> peuplé depuis les headers.</returns>
    public static FileUploadRequest ToFileUploadRequest(this IHeaderDictionary headers)
    {
        // Every header is optional. A missing text header yields an empty string, because
        // StringValues.ToString() on no value is empty.
        return new FileUploadRequest
        {
            OriginalFileName = headers["X-File-Name"].ToString(),
            AESKeySize = int.TryParse(headers["X-AES-Key-Size"], out var size) ? size : null,
            AESKey = headers["X-AES-Key"].ToString(),
            AESIV = headers["X-AES-IV"].ToString(),
            RSAPublicKey = headers["X-RSA-Public-Key"].ToString(),
            FileHash = headers["X-File-Hash"].ToString(),
            DocumentTypeId = int.TryParse(headers["X-Document-Type-Id"], out var type) ? type : null
        };
    }
}
