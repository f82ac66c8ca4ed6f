using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Tools;

namespace Fenvanex.Framework.Net.Core.Tools
{
    /// <summary>
    /// Provides methods to compute a cryptographic hash of a stream or a file.
    /// </summary>
    public static class Hasher
    {
        /// <summary>
        /// Compute the MD5 hash and returns the value as a String value
        /// </summary>
        /// <param name="stream">The stream which the MD5 hash is computed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the MD5 hash a String value </returns>
        public static Task<String> GetMd5HashFromStreamAsync(this Stream stream, CancellationToken ct = default) =>
            GetHashFromStreamAsync(stream, MD5.Create, ct);

        /// <summary>
        /// Compute the SHA1 hash and returns the value as a String value
        /// </summary>
        /// <param name="stream">The stream which the SHA1 hash is computed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA1 hash a String value </returns>
        public static Task<String> GetSha1HashFromStreamAsync(this Stream stream, CancellationToken ct = default) =>
            GetHashFromStreamAsync(stream, SHA1.Create, ct);

        /// <summary>
        /// Compute the SHA256 hash and returns the value as a String value
        /// </summary>
        /// <param name="stream">The stream which the SHA256 hash is computed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA256 hash a String value </returns>
        public static Task<String> GetSha256HashFromStreamAsync(this Stream stream, CancellationToken ct = default) =>
            GetHashFromStreamAsync(stream, SHA256.Create, ct);

        /// <summary>
        /// Compute the SHA384 hash and returns the value as a String value
        /// </summary>
        /// <param name="stream">The stream which the SHA384 hash is computed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA384 hash a String value </returns>
        public static Task<String> GetSha384HashFromStreamAsync(this Stream stream, CancellationToken ct = default) =>
            GetHashFromStreamAsync(stream, SHA384.Create, ct);

        /// <summary>
        /// Compute the SHA512 hash and returns the value as a String value
        /// </summary>
        /// <param name="stream">The stream which the SHA512 hash is computed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA512 hash a String value </returns>
        public static Task<String> GetSha512HashFromStreamAsync(this Stream stream, CancellationToken ct = default) =>
            GetHashFromStreamAsync(stream, SHA512.Create, ct);

        /// <summary>
        /// Compute the hash of the whole stream with the algorithm built by the given factory
        /// </summary>
        /// <param name="stream">The stream to hash (its position is restored when it can seek)</param>
        /// <param name="algorithmFactory">Factory creating the hash algorithm</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        /// A task containing the hash encoded in hexadecimal format.
        /// </returns>
        private static async Task<String> GetHashFromStreamAsync(Stream stream, Func<HashAlgorithm> algorithmFactory, CancellationToken ct = default)
        {
            // The caller's position is restored after hashing; a non-seekable stream is hashed
            // from its current position.
            var originalPosition = stream.CanSeek ? (Int64?)stream.Position : null;
            if (stream.CanSeek)
                stream.Position = 0;
            // Reads in blocks of 1 MiB, so the stream never needs to fit in memory.
            using(var algorithm = algorithmFactory.Invoke())
            {
                var buffer = new Byte[1024 * 1024];
                Int32 len;
                while ((len = await stream.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                {
                    algorithm.TransformBlock(buffer, 0, len, null, 0);
                }
                // An empty final block completes the hash after all data went through
                // TransformBlock.
                algorithm.TransformFinalBlock(Array.Empty<Byte>(), 0, 0);
                // Not reached when cancellation or a read error throws, so the position is then
                // left where reading stopped.
                if (originalPosition != null) stream.Position = (Int64)originalPosition;
                return GetHashAsString(algorithm.Hash);
            }
        }

        /// <summary>
        /// Compute the MD5 hash and returns the value as a String value
        /// </summary>
        /// <param name="path">The path to the file to be hashed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the MD5 hash a String value </returns>
        public static Task<String> GetMd5HashFromPathAsync(String path, CancellationToken ct = default) =>
            GetHashFromPathAsync(path, MD5.Create, ct);

        /// <summary>
        /// Compute the SHA1 hash and returns the value as a String value
        /// </summary>
        /// <param name="path">The path to the file to be hashed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA1 hash a String value </returns>
        public static Task<String> GetSha1HashFromPathAsync(String path, CancellationToken ct = default) =>
            GetHashFromPathAsync(path, SHA1.Create, ct);

        /// <summary>
        /// Compute the SHA256 hash and returns the value as a String value
        /// </summary>
        /// <param name="path">The path to the file to be hashed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA256 hash a String value </returns>
        public static Task<String> GetSha256HashFromPathAsync(String path, CancellationToken ct = default) =>
            GetHashFromPathAsync(path, SHA256.Create, ct);

        /// <summary>
        /// Compute the SHA384 hash and returns the value as a String value
        /// </summary>
        /// <param name="path">The path to the file to be hashed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA384 hash a String value </returns>
        public static Task<String> GetSha384HashFromPathAsync(String path, CancellationToken ct = default) =>
            GetHashFromPathAsync(path, SHA384.Create, ct);

        /// <summary>
        /// Compute the SHA512 hash and returns the value as a String value
        /// </summary>
        /// <param name="path">The path to the file to be hashed</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns> the SHA512 hash a String value </returns>
        public static Task<String> GetSha512HashFromPathAsync(String path, CancellationToken ct = default) =>
            GetHashFromPathAsync(path, SHA512.Create, ct);

        private static async Task<String> GetHashFromPathAsync(String path, Func<HashAlgorithm> algorithmFactory, CancellationToken ct = default)
        {
            // A missing file gives an empty string instead of throwing, so callers must check for
            // it before comparing hashes.
            if (!File.Exists(path))
                return String.Empty;

            using var stream = File.OpenRead(path);

            return await GetHashFromStreamAsync(stream, algorithmFactory, ct);
        }

        /// <summary>
        /// Converts the hexdecimal bytes of a hash to its String representation
        /// </summary>
        /// <param name="hashBytes">The hash bytes</param>
        /// <returns>A String representation of the provided hash bytes</returns>
        public static String GetHashAsString(Byte[] hashBytes)
        {
            // Lowercase hex with two digits per byte, for example a SHA256 hash gives 64
            // characters.
            return string.Concat(hashBytes.Select(b => b.ToString("x2")));
        }
    }
}
