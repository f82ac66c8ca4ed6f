namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Upload metadata sent with an encrypted file.
    /// </summary>
    public class FileUploadRequest // file upload metadata
    {
        #region Properties

        public string? OriginalFileName { get; set; }
        public int? AESKeySize { get; set; }// AES key size in bits (256 = AES 256bit)
        public string? AESKey { get; set; } // AES key and iv are base64 encoded and encrypted with the RSA public key
        public string? AESIV { get; set; }

        /// <summary>
        /// File RSA XML public or private key
        /// </summary>
        public string? RSAPublicKey { get; set; }
        /// <summary>
        /// Hash of the file, returned in the response so both sides can compare.
        /// </summary>
        public string? FileHash { get; set; }
        public int? DocumentTypeId { get; set; }
        #endregion
    }
}
