/*
 * Returns a file hash with an optional RSA public key, AES key size, key and IV; every property is
 * nullable.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AppFile_DownloadResponse
    {
        #region Properties

        public string? FileHash { get; set; }
        public string? RSAPublicKey { get; set; }
        public int? AESKeySize { get; set; }
        public string? AESKey { get; set; }
        public string? AESIV { get; set; }

        #endregion
    }
}
