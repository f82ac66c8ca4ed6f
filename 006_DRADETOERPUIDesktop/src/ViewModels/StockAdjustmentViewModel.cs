/*
 * Records a stock adjustment for one article. The caller supplies the quantity currently in stock,
 * the user enters a new quantity, and the signed difference is written into the first movement
 * line and sent to the service. Both quantities start equal, so the difference starts at zero.
 * Each edit of NewQuantity recomputes QuantityDifference through the generated change hook, which
 * also refreshes the two sign flags. Loading returns the instance that was passed in, with no
 * service call.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  internal partial class StockAdjustmentViewModel : ERPFormViewModelBase<BStockMovementToEdit>
  {
    [ObservableProperty]
    private decimal _currentQuantity;

    [ObservableProperty]
    private decimal _newQuantity;

    /// <summary>
    /// Only OnNewQuantityChanged sets this value. The attribute makes the two sign flags raise
    /// change notifications along with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuantityDifferenceIsPositive),nameof(QuantityDifferenceIsNegative))]
    private decimal _quantityDifference;


    public override string Title => "Ajustement de stock";

    public override string IconKey => "Calculator";

    public override string Subtitle => $"Saisie de la quantité en stock pour l'article : {ArticleCaption}";

    public string ArticleCaption => ItemToEdit?.Lines?.FirstOrDefault()?.ArticleCaption;

    public string ArticleCode => ItemToEdit?.Lines?.FirstOrDefault()?.ArticleCode;

    public bool QuantityDifferenceIsPositive => QuantityDifference > 0;

    public bool QuantityDifferenceIsNegative => QuantityDifference < 0;

    public StockAdjustmentViewModel(
      IAppLogger<StockAdjustmentViewModel> appLogger,
      IDesktopUIService uiService,
      IERPService service,
      ERPAccountStore accountStore,
      BStockMovementToEdit instance,
      decimal currentQuantity)
         : base(appLogger, uiService, service, accountStore, instance)
    {
      // CurrentQuantity must be set first, because the hook fired by NewQuantity subtracts it. For
      // a current stock of 5, NewQuantity goes from 0 to 5 and the difference becomes 5 - 5 = 0.
      CurrentQuantity = currentQuantity;
      NewQuantity = currentQuantity;
    }

    protected override async Task InitializeAsync()
    {
      await base.InitializeAsync();
      await LoadEntityAsync();
    }

    protected override Task<BStockMovementToEdit> LoadEntityCoreAsync()
    {
      return Task.FromResult(ItemToEdit);
    }

    partial void OnNewQuantityChanged(decimal value)
    {
      // Example: a current stock of 12 and a new quantity of 9 give -3, which sets
      // QuantityDifferenceIsNegative.
      QuantityDifference = value - CurrentQuantity;
    }

    protected override async Task<object> SaveCoreAsync()
    {
      if (ItemToEdit is null || ItemToEdit.Lines.Count == 0) return null;

      // A zero difference is refused with a message and nothing is sent.
      if (QuantityDifference == 0)
      {
        NotifyError("L'écart de quantité est nul, aucun ajustement nécessaire.");
        return null;
      }

      var line = ItemToEdit.Lines.First();

      // The line carries the signed difference, not the new total. For 12 to 9, both the ordered
      // and the received quantity become -3.
      line.QuantityOrdered = QuantityDifference;
      line.QuantityReceived = line.QuantityOrdered;

      var result = await _service.StockMovement_EditAsync(ItemToEdit);

      if (result is not null && HandleApiResult(result))
      {
        // Returns the value carried by the result, or null when it carries none. Null is also
        // returned when HandleApiResult rejects the result.
        return result.Data.HasValue ? result.Data.Value : null;
      }

      return null;
    }
  }
}
