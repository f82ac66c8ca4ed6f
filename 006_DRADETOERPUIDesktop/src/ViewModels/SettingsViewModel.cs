/*
 * Shows and changes the dark mode preference kept in the local user configuration. Each read goes
 * straight to the stored configuration. Each write saves it, applies the theme at once and raises
 * the change notification.
 */
using DRADETO.ERP.UI.Desktop.Configuration;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Paramètres de l'utilisateur sur ce poste (thème clair ou sombre).
  /// </summary>
  public class SettingsViewModel : ERPViewModelBase
  {
    public static readonly string ViewTitle = "Paramètres";
    public static readonly string ViewSubtitle = "Préférences de l'application sur ce poste";
    public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry(ErpIcons.Settings, true);

    private readonly ILocalConfigService<ERPUserConfig> _configService;

    public SettingsViewModel(IAppLogger<SettingsViewModel> logger, ErpUIService uiService, ILocalConfigService<ERPUserConfig> configService)
        : base(logger, uiService)
    {
      _configService = configService;
      Title = ViewTitle;
      Subtitle = ViewSubtitle;
      IconKey = ErpIcons.Settings;
    }

    public bool IsDarkMode
    {
      // Get and Save both take null here, so the setter writes back the same configuration entry
      // it reads.
      get => _configService.Get(null).IsDarkMode;
      set
      {
        var config = _configService.Get(null);
        config.IsDarkMode = value;
        _configService.Save(null, config);
        ThemeExtensions.AppTheme_SetTheme(value);
        // Raised after the theme is applied, so bindings read the new value back from the stored
        // configuration.
        OnPropertyChanged();
      }
    }
  }
}
