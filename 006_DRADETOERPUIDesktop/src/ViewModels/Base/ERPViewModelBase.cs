using DRADETO.ERP.UI.Desktop.Configuration;
using DRADETO.ERP.UI.Desktop.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Base des écrans de l'ERP qui ne sont ni une liste ni un formulaire (hubs, onglets, dialogues).
  /// </summary>
  public abstract class ERPViewModelBase : DesktopViewModelBase
  {
    private ErpUIService _erpUi;

    /// <summary>
    /// Service UI de l'ERP (casté une fois depuis le service Desktop).
    /// </summary>
    public new ErpUIService UI => _erpUi ??= (ErpUIService)base.UI;

    protected ERPViewModelBase(IAppLogger logger, IDesktopUIService uiService)
        : base(logger, uiService)
    {
    }

    /// <summary>
    /// Vrai si l'appel a réussi ; sinon le message du serveur va dans Status et une notification l'annonce.
    /// </summary>
    protected virtual bool HandleApiResult<T>(ApiResult<T> result)
    {
      if (result.IsSuccess)
        return true;

      Status = result.ErrorMessage ?? "Une erreur inconnue est survenue.";
      switch (result.StatusCode)
      {
        case 401:
          NotifyError("Session expirée !");
          break;
        case 403:
          NotifyError("Accès refusé !");
          break;
        default:
          NotifyError(Status, MessageToken);
          break;
      }
      return false;
    }
  }

  /// <summary>
  /// Écran de l'ERP dont les réglages d'affichage sont conservés localement.
  /// </summary>
  public abstract class ERPViewModelBase<TSettings> : ERPViewModelBase
      where TSettings : ERPViewSettings, new()
  {
    protected readonly ILocalConfigService<TSettings> _settingsService;

    /// <summary>
    /// Réglages courants de la vue.
    /// </summary>
    public TSettings CurrentSettings { get; protected set; } = new();

    protected ERPViewModelBase(IAppLogger logger, IDesktopUIService uiService, ILocalConfigService<TSettings> settingsService)
        : base(logger, uiService)
    {
      _settingsService = settingsService;
      // Le service est assigné avant, pour que les réglages enregistrés soient lus.
      InitializeDefaultState();
    }

    /// <summary>
    /// Charge les réglages enregistrés pour ce type d'écran.
    /// </summary>
    protected virtual void InitializeDefaultState()
    {
      CurrentSettings = _settingsService?.Get(GetType().Name) ?? new TSettings();
    }
  }
}
