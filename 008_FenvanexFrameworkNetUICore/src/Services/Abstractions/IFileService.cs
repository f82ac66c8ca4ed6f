using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.UI.Core.Services.Abstractions;

/// <summary>
/// Contract for moving files to and from the server; an upload is followed by AppFile_SaveAsync to
/// register its metadata.
/// </summary>
public interface IFileService
{
    /// <summary>
    /// Téléverse un fichier vers le serveur.
    /// </summary>
    Task<ApiResult<FileUploadResponse>> UploadAsync(string fileName, IProgress<double> progress, bool uploadCyphered = false, CancellationToken cancelToken = default);

    /// <summary>
    /// Enregistre les metadonnees d'un fichier apres upload.
    /// </summary>
    Task<ApiResult<int?>> AppFile_SaveAsync(AppFile_SaveRequest request);

    /// <summary>
    /// Telecharge un fichier depuis le serveur.
    /// </summary>
    Task DownloadAsync(
        int appFileId,
        bool downloadCyphered,
        string savePath,
        IProgress<double> progress);
}
