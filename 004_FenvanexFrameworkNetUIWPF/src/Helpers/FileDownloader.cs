/*
 * Streams an HTTP response body into a file in 8 KB chunks and, after each chunk, reports the
 * cumulative byte count and a percentage through IProgress.
 */
using System.IO;
using System.Net.Http;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

public record DownloadProgressArgs(long? TotalSize, long Downloaded, double? Percentage);

public class FileDownloader
{
    private readonly HttpClient _client;

    public FileDownloader(HttpClient client)
    {
        _client = client;
    }

    public async Task StartDownloadAsync(string url, string destination, IProgress<DownloadProgressArgs> progress, CancellationToken ct)
    {
        // ResponseHeadersRead returns as soon as headers arrive, so the body is read
        // incrementally. A failing status throws before the file is opened.
        using var response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
        response.EnsureSuccessStatusCode();

        var totalSize = response.Content.Headers.ContentLength;
        using var contentStream = await response.Content.ReadAsStreamAsync(ct);

        // FileMode.Create overwrites any existing file at the destination.
        using var fileStream = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

        var buffer = new byte[8192];
        long totalRead = 0;
        int bytesRead;

        while ((bytesRead = await contentStream.ReadAsync(buffer, ct)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), ct);
            totalRead += bytesRead;

            if (progress != null)
            {
                // Null when Content-Length is missing or zero. Otherwise, for example, 4096 of
                // 12288 bytes gives 33.33.
                var percentage = totalSize.HasValue && totalSize.Value > 0
                    ? Math.Round((double)totalRead / totalSize.Value * 100, 2)
                    : (double?)null;

                progress.Report(new DownloadProgressArgs(totalSize, totalRead, percentage));
            }
        }
    }
}
