/*
 * Custom HTTP header names for a file upload; the AES, RSA and hash names match
 * AppFile_DownloadHeaders, plus file name and document type id.
 */
using System;

namespace Fenvanex.Framework.Net.Core.Model.Service;

public static class FileUploadHeaders
{
	// Custom request headers
	public const string FileName = "X-File-Name";
	public const string AESKeySize = "X-AES-Key-Size";
	public const string AESKey = "X-AES-Key";
	public const string AESIV = "X-AES-IV";
	public const string RSAPublicKey = "X-RSA-Public-Key";
	public const string FileHash = "X-File-Hash";
	public const string DocumentTypeId = "X-Document-Type-Id";
}
