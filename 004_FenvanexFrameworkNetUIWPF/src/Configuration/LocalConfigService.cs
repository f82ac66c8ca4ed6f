/*
 * Reads and writes one settings object per view as a JSON file under ApplicationData,
 * ApplicationName, ViewSettings. Get falls back to a new default object in every failure case.
 * Save logs errors and does not throw them.
 */
using Fenvanex.Framework.Net.Core.Logging;
using System.IO;
using System.Text.Json;

namespace Fenvanex.Framework.Net.UI.WPF.Configuration
{
	public class LocalConfigService<TConfig> : ILocalConfigService<TConfig>
		where TConfig : AppConfigBase, new()
	{
		private readonly string _basePath;
		private readonly IAppLogger _logger;

		public LocalConfigService(IFrameworkConfiguration config, IAppLogger logger)
		{
      _logger = logger;

			// %APPDATA%\YourApp\ViewSettings\ を指す
			_basePath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				config.ApplicationName,
				"ViewSettings");

			if (!Directory.Exists(_basePath))
			{
				Directory.CreateDirectory(_basePath);
			}
		}

		public TConfig Get(string viewName)
		{
      // A null viewName uses the type name, so the settings type ListViewConfigBase maps to
      // ListViewConfigBase.json.
      var name = viewName ?? typeof(TConfig).Name;
			var path = Path.Combine(_basePath, name + ".json");

			if (!File.Exists(path)) return new TConfig();

			try
			{
				var json = File.ReadAllText(path);
				// A missing file, a JSON null or any read or parse error all return new defaults
				// instead of failing the caller.
				return JsonSerializer.Deserialize<TConfig>(json) ?? new TConfig();
			}
			catch (Exception ex)
			{
        _logger.Error(ex);
        return new TConfig();
			}
		}

		public void Save(string viewName, TConfig settings)
		{
      var name = viewName ?? typeof(TConfig).Name;

			try
			{
				var json = JsonSerializer.Serialize(settings);
				// The file is overwritten in full each time, so the last Save for a given name
				// wins.
				File.WriteAllText(Path.Combine(_basePath, name + ".json"), json);
			}
			catch (Exception ex)
			{
        _logger.Error(ex);
      }
		}
	}
}
