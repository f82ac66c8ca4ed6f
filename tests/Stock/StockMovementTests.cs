using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Mapping;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Mapster;
using Xunit;
using static DRADETO.ERP.Shared.Enums;

namespace Tests.Stock;

/// <summary>
/// Un mouvement réceptionné garde son statut : chargé du serveur (mapping de l'application) ou
/// créé par l'ajustement de stock puis envoyé au serveur.
/// </summary>
public class StockMovementTests
{
    private static TypeAdapterConfig Config()
    {
        var config = new TypeAdapterConfig { RequireDestinationMemberSource = true };
        config.Scan(typeof(ERPMappingProfile).Assembly);
        return config;
    }

    [Fact]
    public void ExitLoadedFromServer_KeepsValidated()
    {
        // Comme la sortie de stock créée après facturation : rien de « reçu » sur ses lignes.
        var dto = new StockMovementToEdit
        {
            Id = 7, MovementType = StockMovementType.Exit, Status = StockMovementStatus.Validated,
            Lines = [new StockMovementLineToEdit { ArticleId = 5, QuantityOrdered = 2 }]
        };
        Assert.Equal(StockMovementStatus.Validated, dto.Adapt<BStockMovementToEdit>(Config()).Status);
    }

    [Fact]
    public void DownwardAdjustment_IsSentValidated()
    {
        // Comme ArticleStockStatusViewModel.AdjustStock puis StockAdjustmentViewModel.SaveCoreAsync
        // (12 en stock, 9 comptés), avant ERPService.StockMovement_EditAsync.
        var model = new BStockMovementToEdit
        {
            MovementType = StockMovementType.Adjustment,
            Status = StockMovementStatus.Validated,
            DestinationLocationId = 3,
            Lines = []
        };
        var line = new BStockMovementLineToEdit { ArticleId = 5, QuantityOrdered = 12 };
        model.Lines.Add(line);
        line.QuantityOrdered = -3;
        line.QuantityReceived = line.QuantityOrdered;
        Assert.Equal(StockMovementStatus.Validated, model.Adapt<StockMovementToEdit>(Config()).Status);
    }
}
