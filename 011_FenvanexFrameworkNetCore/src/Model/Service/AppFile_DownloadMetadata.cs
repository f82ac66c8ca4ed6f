/*
 * Describes a file prepared for download: original name, final length and checksum, plus an
 * optional AES key size, IV and ciphered key, which stay null when unset.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AppFile_DownloadMetadata
    {
        #region Properties

        public string OriginalFileName { get; set; } = string.Empty;
        public long FinalLength { get; set; }
        public string Checksum { get; set; } = string.Empty;
        public string? CipheredAESKey { get; set; }      // Base64 encoded
        public string? AESIV { get; set; }              // Base64 encoded
        public int? AESKeySize { get; set; }

        #endregion
    }
}
