/*
 * Asks for one stored file by id, optionally sending an RSA public key and an AES key size.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AppFile_DownloadRequest
    {
        #region Properties

        public int AppFileId { get; set; }
        public string? RSAPublicKey { get; set; }
        public int? AESKeySize { get; set; }

        #endregion
    }
}
