/*
 * Loads and saves a storage location together with its address. When the instance has a positive
 * Id, it is reloaded from the service during initialization. Otherwise, or when that load fails,
 * the passed instance is kept, or a blank one is created if none was passed. Every path of the
 * load returns an entity whose Adresse is not null, so the address fields always have an object to
 * edit. Saving sends ItemToEdit to the service and returns the value carried by the result.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  internal class StockLocationEditViewModel : ERPFormViewModelBase<BStockLocationToEdit>
  {
    /// <summary>
    /// An Id above zero selects the edit wording. A null or non-positive Id selects the wording for
    /// a new location.
    /// </summary>
    public override string Title => ItemToEdit?.Id > 0 ? $"Dépôt : {ItemToEdit?.Name}" : "Nouveau lieu de stockage";
    public override string IconKey => "Pencil";
    public override string Subtitle => ItemToEdit?.Id > 0 ? $"Modifier le lieu de stockage '{ItemToEdit?.Name}'" : "Renseigner le nouveau lieu de stockage et son adresse";

    public StockLocationEditViewModel(
        IAppLogger<StockLocationEditViewModel> appLogger,
        IDesktopUIService uiService,
        IERPService service,
        ERPAccountStore accountStore,
        BStockLocationToEdit instance)
        : base(appLogger, uiService, service, accountStore, instance)
    {
    }

    protected override async Task InitializeAsync()
    {
      await base.InitializeAsync();
      await LoadEntityAsync();
    }

    protected override async Task<BStockLocationToEdit> LoadEntityCoreAsync()
    {
      // The pattern needs the Id to be both present and positive.
      if (ItemToEdit?.Id is not null and > 0)
      {
        var result = await _service.StockLocation_GetForEditAsync(ItemToEdit.Id!.Value);
        if (result is not null && HandleApiResult(result) && result.Data is not null)
        {
          // The service may return a location without an address, so an empty one is attached.
          if (result.Data.Adresse is null)
            result.Data.Adresse = new BAdresseToEdit();
          return result.Data;
        }
      }

      // Reached for new locations and when the reload fails or returns no data. In that case the
      // unsaved instance is kept as it is.
      var fallback = ItemToEdit ?? new BStockLocationToEdit();
      if (fallback.Adresse is null)
        fallback.Adresse = new BAdresseToEdit();

      return fallback;
    }

    protected override async Task<object> SaveCoreAsync()
    {
      if (ItemToEdit is not null)
      {
        var result = await _service.StockLocation_EditAsync(ItemToEdit);

        if (result is not null && HandleApiResult(result))
        {
          // Returns null when the result carries no value. Null is also returned when
          // HandleApiResult rejects the result or when there is no item to save.
          return result.Data.HasValue ? result.Data.Value : null;
        }
      }

      return null;
    }
  }
}
