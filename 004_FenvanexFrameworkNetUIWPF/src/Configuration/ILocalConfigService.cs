namespace Fenvanex.Framework.Net.UI.WPF.Configuration
{
	/// <summary>
	/// The new() constraint lets implementations return default settings instead of null when
	/// nothing is stored.
	/// </summary>
	public interface ILocalConfigService<TConfig>
		where TConfig : AppConfigBase, new()
	{
		/// <summary>
		/// viewName が null の場合は AppConfigBase の派生クラス名が使用される
		/// </summary>
		/// <param name="viewName"></param>
		/// <returns></returns>
		TConfig Get(string viewName);
		/// <summary>
		/// viewName が null の場合は AppConfigBase の派生クラス名が使用される
		/// </summary>
		/// <param name="viewName"></param>
		/// <param name="settings"></param>
		void Save(string viewName, TConfig settings);
	}
}
