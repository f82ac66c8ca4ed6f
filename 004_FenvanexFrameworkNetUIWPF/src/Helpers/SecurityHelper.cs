using System;
using System.Security.Cryptography;
using System.Text;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

public static class SecurityHelper
{
	// AdditionalEntropy adds a salt. It can be any value, but must be identical for Protect and Unprotect
	private static readonly byte[] AditionalEntropy;

	/// <summary>
	/// These entropy bytes must stay the same for Encrypt and Decrypt, or text protected earlier
	/// can no longer be read.
	/// </summary>
	static SecurityHelper()
	{
		AditionalEntropy = Encoding.UTF8.GetBytes("Fenvanex-ERP-Entropy");
	}

	public static string Encrypt(string data)
	{
		// data will be encrypted only for the current user (not for anyone)
		var encryptedData = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), AditionalEntropy, DataProtectionScope.CurrentUser);
		// Then the encrypted data is converted to a based64 string for convenience (this is a secret, not the data)
		return Convert.ToBase64String (encryptedData);
	}

	/// <summary>
	/// Any failure gives an empty string instead of an exception: bad Base64, another user's data
	/// or different entropy.
	/// </summary>
	public static string Decrypt(string encryptedData)
	{
		try
		{
			// User can decrypt his own secret
			var decryptedData = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), AditionalEntropy, DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(decryptedData);
		}
		catch// All exceptions catch considered well
		{
			return string.Empty;
		}
	}
}
