/*
 * Base for ERP list view models. It keeps the API service, sets up paging, ascending sort and
 * directory items at construction, and exposes the ERP-specific UI service. It adds search and
 * erase-filter commands and a common mapping from API status codes to notifications. Unlike the
 * form base, it leaves Status unchanged on success, keeps the raw error text, and shows a fixed
 * message for 400.
 */
using DRADETO.ERP.UI.Desktop.Configuration;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Base
{
  public abstract partial class ERPListViewModelBase<TEntity, TSettings>
    : DesktopListViewModelBase<TEntity, TSettings>
    where TEntity : class, new()
    where TSettings : ERPViewSettings, new()
  {
    protected readonly IERPService _service;

    private ErpUIService _erpUi;
    /// <summary>
    /// The cast is done once and cached; it throws if the injected UI service is not an
    /// ErpUIService.
    /// </summary>
    public new ErpUIService UI => _erpUi ??= (ErpUIService)base.UI;
    // Contrôle l'affichage du bouton "Effacer filtres".
    [ObservableProperty]
    private bool isEraseFiltersVisible = false;

    // =========================================================================
    // CONSTRUCTEUR
    // =========================================================================

    protected ERPListViewModelBase(
       IAppLogger logger,
   IDesktopUIService uiService,
   ILocalConfigService<TSettings> settingsService,
   IERPService service
   )
    : base(logger, uiService, settingsService)
    {
      // Paging, sort and directory items are initialized here, so they are in place before any
      // command runs.
      _service = service;


      // --- 3. Initialisation Paging ---
      InitPaging();

      // --- 4. Initialisation Tri ---
      InitSort(defaultDirection: System.ComponentModel.ListSortDirection.Ascending);

      // --- 5. Initialisation Directories ---
      InitDirectoryItems();
    }
    [RelayCommand]
    private void SearchWithoutDisable()
    {
      // Search runs only when its CanExecute allows it, so a disabled search is skipped instead of
      // being forced.
      if (SearchCommand?.CanExecute(null) == true)
      {
        SearchCommand.Execute(null);
      }
    }

    [RelayCommand]
    protected virtual void EraseFilters()
    {
      // The base version clears nothing itself; it only re-runs SearchCommand with the current
      // filter values.
      SearchCommand.Execute(null);
    }

    protected virtual bool HandleApiResult<T>(ApiResult<T> result)
    {
      if (result.IsSuccess)
        return true;

      // 1. On mémorise le message brut obtenu du serveur
      Status = result.ErrorMessage ?? "Une erreur inconnue est survenue.";

      switch (result.StatusCode)
      {
        case 401:
          NotifyError("Session expirée !");
          break;

        case 403:
          NotifyError("Accès refusé !");
          break;

        case 400:
          NotifyError("Données non valides !", MessageToken);
          break;

        default:
          Notify(Status,
                 level: Fenvanex.Framework.Net.UI.Core.Messages.NotificationLevel.Error);
          break;
      }

      return false;
    }
    // =========================================================================
    // COMMANDES STANDARD
    // =========================================================================

    protected override void RefreshCommandsState()
    {
      // The base refresh is not called, so only SearchCommand is re-checked.
      SearchCommand.NotifyCanExecuteChanged();
    }


  }
}
