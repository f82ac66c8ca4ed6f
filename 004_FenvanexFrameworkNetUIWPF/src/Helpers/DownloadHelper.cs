using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Tools;
using System.IO;
using System.Net.Http;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

/// <summary>
/// Download helpers that pick a name that does not clash with existing files and optionally check a
/// SHA-256 checksum.
/// </summary>
public static class DownloadHelper
{
    /// <summary>
    /// Downloads a file from a given URI. If the destinationDirectory parameter is null, the file will be
    /// downloaded in the user's temporary folder.
    /// </summary>
    /// <param name="uri">The path to the file to download</param>
    /// <param name="destinationDirectory">the destination directory the file is downloaded in.</param>
    /// <param name="downloadProgress">Represents the event that update the progress.</param>
    /// <param name="ct">Token used to cancel the download.</param>
    /// <returns>Returns the path to the downloaded file, or null if the download was cancelled.</returns>
    public static async Task<string?> DownloadFileInTemporaryFolderAsync(string uri, Action<long?, long, double?> downloadProgress, string? destinationDirectory = null, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(uri))
        {
            return null;
        }

        try
        {
            // The file name comes from the URI path, so query strings are ignored. A relative or
            // malformed uri throws UriFormatException, which is passed on to the caller.
            var fileName = Path.GetFileName(new Uri(uri).LocalPath);
            var extension = Path.GetExtension(fileName);
            var simpleFileName = Path.GetFileNameWithoutExtension(fileName);

            var directoryName = destinationDirectory ?? Path.GetTempPath();

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            var pathOnClient = GetFilePath(directoryName, simpleFileName, extension);

            // Cancellation is reported as a null return and not as an exception; every other
            // failure propagates.
            using var client = new HttpClient();
            await new FileDownloader(client).StartDownloadAsync(uri, pathOnClient,
                new Progress<DownloadProgressArgs>(p => downloadProgress?.Invoke(p.TotalSize, p.Downloaded, p.Percentage)), ct);

            return pathOnClient;
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Adds (1), (2), … until the name is free, e.g. "a.zip" taken gives "a(1).zip". The check and
    /// the later create are separate, so a name can be taken in between.
    /// </summary>
    public static string GetFilePath(string directory, string fileName, string extension)
    {
        int count = 0;
        string fileNamePath = fileName + extension;
        string targetPath = Path.Combine(directory, fileNamePath);

        while (File.Exists(targetPath))
        {
            count++;
            targetPath = Path.Combine(directory, $"{fileName}({count}){extension}");
        }

        return targetPath;
    }

    public static async Task<string?> DownloadAndVerifyFileAsync(string uri, string? expectedHash, Action<long?, long, double?> downloadProgress, string? destinationDirectory = null, CancellationToken ct = default)
    {
        string? downloadedFilePath = await DownloadFileInTemporaryFolderAsync(uri, downloadProgress, destinationDirectory, ct);

        if (downloadedFilePath == null)
        {
            return null;
        }

        // A null or empty expectedHash skips the check. The comparison ignores case, so upper- and
        // lower-case hex both match.
        if (!string.IsNullOrEmpty(expectedHash))
        {
            string actualHash;
            using (var stream = File.OpenRead(downloadedFilePath)) { actualHash = await stream.GetSha256HashFromStreamAsync(ct); }
            if (!string.Equals(actualHash, expectedHash, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(downloadedFilePath))
                {
                    // A file that fails the check is deleted before throwing, so callers never
                    // find an unverified file on disk.
                    File.Delete(downloadedFilePath);
                }
                throw new InvalidDataException("L'empreinte du fichier téléchargé ne correspond pas à l'empreinte attendue.");
            }
        }

        return downloadedFilePath;
    }
}
