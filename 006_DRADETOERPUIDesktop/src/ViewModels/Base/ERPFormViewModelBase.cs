/*
 * Base for ERP edit-form view models. It keeps the API service and account store, starts from the
 * given entity or a new one, and adds a save-and-continue command plus common handling of API
 * results.
 */
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Base
{
  internal abstract partial class ERPFormViewModelBase<TEntity>
      : DesktopFormViewModelBase<TEntity> where TEntity : BObjectWithId, new()
  {
    protected readonly IERPService _service;
    protected readonly ERPAccountStore _accountStore;


    private ErpUIService _erpUi;

    /// <summary>
    /// Hides the base UI with the ERP-specific type, cast once and then cached. The cast throws if
    /// the injected service is not an ErpUIService.
    /// </summary>
    public new ErpUIService UI => _erpUi ??= (ErpUIService)base.UI;
    protected ERPFormViewModelBase(
        IAppLogger logger,
        IDesktopUIService uiService,
        IERPService service,
        ERPAccountStore accountStore,
        TEntity instance)
        : base(logger, uiService)
    {
      _accountStore = accountStore;
      _service = service;

      ItemToEdit = instance ?? new TEntity();
    }


    [RelayCommand(CanExecute = nameof(CanSave))]
    protected virtual async Task SaveAndContinueAsync()
    {
      // StayOnSuccess is set only for this save and is reset in finally, even if SaveCommand
      // throws.
      StayOnSuccess = true;
      try
      {
        await SaveCommand.ExecuteAsync(null);
      }
      finally
      {
        StayOnSuccess = false;
      }
    }

    protected override void RefreshCommandsState()
    {
      base.RefreshCommandsState();

      // Without this, the generated command would not re-check CanSave when the base refreshes its
      // state.
      SaveAndContinueCommand.NotifyCanExecuteChanged();
    }

    protected virtual bool HandleApiResult<TResult>(ApiResult<TResult> result)
    {
      if (result.IsSuccess) 
      {
        Status = null;
        return true;
      }

      // Surrounding double quotes from the server are stripped, so a JSON-quoted message shows as
      // plain text.
      Status = result.ErrorMessage?.Trim('"') ?? "Une erreur inconnue est survenue.";

      switch (result.StatusCode)
      {
        case 401:
          NotifyError("Session expirée !");
          break;
        case 403:
          NotifyError("Accès refusé !");
          break;
        case 400:
          // Only a 400 shows the server text itself, under MessageToken; 401 and 403 use fixed
          // texts.
          NotifyError(Status, MessageToken);
          break;
        default:
          Notify(Status, level: NotificationLevel.Error);
          break;
      }

      return false;
    }
  }
}
