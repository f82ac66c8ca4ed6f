using Fenvanex.Framework.Net.UI.WPF.Helpers;
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.UI.WPF.Configuration
{
	/// <summary>
	/// Base for per-view settings stored as JSON. Properties missing from a stored file keep their
	/// initializers. Null or empty text passes through Protect and Unprotect as an empty string.
	/// </summary>
	public abstract class AppConfigBase
	{
		/// <summary>
		/// 設定バージョン或いはキー
		/// </summary>
		public string ConfigVersion { get; set; } = "1.0";

		/// <summary>
		/// 最終変更
		/// </summary>
		public DateTime LastModified { get; set; } = DateTime.Now;

		/// <summary>
		/// マシン間での暗号化読み取りが可能
		/// </summary>
		/// <param name="clearText"></param>
		/// <returns></returns>
		protected string Protect(string clearText)
			=> !string.IsNullOrEmpty(clearText)
			? SecurityHelper.Encrypt(clearText)
			: string.Empty;

		/// <summary>
		/// マシン間での暗号化読み取りが可能
		/// </summary>
		/// <param name="encryptedText"></param>
		/// <returns></returns>
		protected string Unprotect(string encryptedText)
			=> !string.IsNullOrEmpty(encryptedText)
			? SecurityHelper.Decrypt(encryptedText)
			: string.Empty;
	}
}
