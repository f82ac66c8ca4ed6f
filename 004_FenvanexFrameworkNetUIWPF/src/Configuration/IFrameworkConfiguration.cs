/*
 * Supplies the application name that names the settings folder under application data.
 */
using System.IO.IsolatedStorage;

namespace Fenvanex.Framework.Net.UI.WPF.Configuration
{
	public interface IFrameworkConfiguration
	{
		/// <summary>
		/// アプリケーション名
		/// 設定ファイルの保存先ディレクトリ名などに利用される
		/// </summary>
		string ApplicationName { get; }
	}
}
