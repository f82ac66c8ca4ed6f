namespace DRADETO.ERP.Shared.Model.ToPrint;

/// <summary>
/// This is one line of the VAT summary: a rate with its taxable base and tax amount.
/// </summary>
public class TvaRecap
{
    public decimal Taux { get; set; }
    /// <summary>
    /// The category code defaults to "S" whenever the caller does not set it.
    /// </summary>
    public string CodeCategorie { get; set; } = "S";
    public decimal BaseHT { get; set; }
    public decimal MontantTva { get; set; }

    // Propriétés "calculées" pour l'affichage propre dans le rapport
    public string LibelleTaux => Taux == 0 ? "Exonéré" : $"{Taux:P2}";
    public string? LibelleExoneration { get; set; }
}
