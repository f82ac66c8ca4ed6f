/*
 * Custom HTTP header names for a file download: original length, AES key size, key and IV, RSA
 * public key and file hash.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service;

public static class AppFile_DownloadHeaders
{
	// Custom request headers
	public const string OriginalFileLength = "X-Original-File-Length";
	public const string AESKeySize = "X-AES-Key-Size";
	public const string AESKey = "X-AES-Key";
	public const string AESIV = "X-AES-IV";
	public const string RSAPublicKey = "X-RSA-Public-Key";
	public const string FileHash = "X-File-Hash";
}
