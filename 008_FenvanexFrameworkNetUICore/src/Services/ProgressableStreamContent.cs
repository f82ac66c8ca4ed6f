/*
 * Streams a file into an HTTP request body in chunks of a fixed size. Each chunk can optionally
 * pass through an ICryptoTransform. After every chunk, progress is reported as (bytes read so far,
 * file length). The content owns both the file stream and the transform and disposes them with
 * itself. TryComputeLength gives HttpClient a length up front, so in encrypted mode it must equal
 * what the transform actually emits.
 */
using System.Net;
using System.Security.Cryptography;

namespace Fenvanex.Framework.Net.UI.Core.Services
{
    /// <summary>
    /// Contenu HTTP qui lit un flux (fichier) par blocs et 
    /// notifie la progression via un Action.
    /// </summary>
    public class ProgressableStreamContent : HttpContent
    {
        private readonly Stream _fileStream;
        private readonly ICryptoTransform? _encryptor;
        private readonly Action<long, long> _progress;
        private readonly int _bufferSize;

        /// <summary>
        /// bufferSize is the largest read per loop pass. progress is called synchronously inside
        /// the copy loop, so a slow callback slows the upload.
        /// </summary>
        public ProgressableStreamContent(Stream fileStream, ICryptoTransform? encryptor,  int bufferSize, Action<long, long> progress)
        {
            _fileStream = fileStream;
            _encryptor = encryptor;
            _bufferSize = bufferSize;
            _progress = progress;
        }

        protected override async Task SerializeToStreamAsync(Stream outputStream, TransportContext? context)
        {
            if (_encryptor != null)
            {
                // The CryptoStream wraps the transport stream and is not disposed here, which
                // leaves outputStream open for HttpClient.
                var cryptoStream = new CryptoStream(outputStream, _encryptor, CryptoStreamMode.Write);
                byte[] buffer = new byte[_bufferSize];
                long totalSent = 0;
                // Length, both here and in TryComputeLength, requires a stream that knows its
                // size.
                long totalLength = _fileStream.Length;
                int read;
                while ((read = await _fileStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await cryptoStream.WriteAsync(buffer, 0, read);
                    totalSent += read;
                    // Progress counts plaintext bytes read, not ciphertext written, so it ends at
                    // the file length rather than the padded length.
                    _progress(totalSent, totalLength);
                }
                
                // Without this call the last partial block and its padding would never reach the
                // request body.
                await cryptoStream.FlushFinalBlockAsync();
            }
            else
            {
                byte[] buffer = new byte[_bufferSize];
                long totalLength = 0;
                long totalSent = _fileStream.Length;
                int read;
                while ((read = await _fileStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await outputStream.WriteAsync(buffer, 0, read);
                    totalLength += read;
                    // Both arguments match the encrypted branch: bytes read so far, then the file
                    // length.
                    _progress(totalLength, totalSent);
                }
            }
            
            
        }


        protected override bool TryComputeLength(out long length)
        {
            if (_encryptor == null)
            {
                length = _fileStream.Length;
            }
            else
            {
               
                // Formule de padding PKCS7
                long originalSize = _fileStream.Length;
                // This assumes a 16-byte block: PKCS7 always adds 1 to 16 bytes. For example, 100
                // bytes gives (6+1)*16 = 112, and 32 bytes gives (2+1)*16 = 48.
                length = ((originalSize / 16) + 1) * 16;
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the content also closes the caller's file stream and transform, so
                // neither may be reused afterwards.
                _fileStream?.Dispose();
                _encryptor?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
