/*
 * Flattens one devis line into a single row for purchase tracking. The row combines the line's
 * identifiers, fields joined from its devis, the line's own pricing and VAT, and the optional
 * stock movement that ordered it.
 */
using static DRADETO.ERP.Shared.Enums;
namespace DRADETO.ERP.Shared.Model;

public class DevisCommandToList
{
    public int DevisLineId { get; set; }
    public int DevisId { get; set; }
    public int? ClientId { get; set; }
    public int? ArticleId { get; set; }

    // Jointures Devis
    public string? ClientName { get; set; }
    public string? ClientSiret { get; set; }
    public string? ClientVille { get; set; }
    public string? NumeroDevis { get; set; }
    public DateTime? DateDevis { get; set; }
    public DateTime? DateValidite { get; set; }
    /// <summary>
    /// Nullable here, unlike the same field on DevisToList, because these header values come
    /// through the join.
    /// </summary>
    public StatutDevis? Statut { get; set; }

    // Colonnes de DevisLine
    public string? Code { get; set; }
    public string? Descom { get; set; }
    public string? DescomClear { get; set; }
    public decimal? Quantite { get; set; }
    public decimal? PrixUnitaireHT { get; set; }
    public decimal? TauxRemise { get; set; }
    public decimal? RemiseMontant { get; set; }
    /// <summary>
    /// The three line totals are non-nullable, unlike the quantity, unit price and discount inputs,
    /// so every row carries amounts before tax, VAT and after tax.
    /// </summary>
    public decimal MontantHT { get; set; }
    public decimal MontantTVA { get; set; }
    public decimal MontantTTC { get; set; }
    public int? VatRateId { get; set; }
    public decimal? TauxTva { get; set; }
    public bool ACommander { get; set; }

    // Champs des commandes d'achat liées à la ligne de devis (peuvent être nulls si non commandé)
    public int? StockMovementLineId { get; set; }
    public decimal? QuantityOrdered { get; set; }
    public decimal? QuantityReceived { get; set; }

    public int? StockMovementId { get; set; }
    public DateTime? ReferenceDate { get; set; }
    public DateTime? MovementDate { get; set; }
    public StockMovementType? MovementType { get; set; }
    public StockMovementStatus? Status { get; set; }
}
