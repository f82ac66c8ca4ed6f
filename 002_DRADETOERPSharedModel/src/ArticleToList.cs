/*
 * List row for an article that flattens its family's caption and TauxMarge beside its own prices,
 * codes and flags, and may carry its ComptesProduit rows.
 */
namespace DRADETO.ERP.Shared.Model;

public class ArticleToList
{
    public Int32 Id { get; set; }
    public Int32 CompanyId { get; set; }
    public String? Caption { get; set; }
    public Int32? ArticleFamilyId { get; set; }
    public String? ArticleFamilyCaption { get; set; }
    public Decimal? ArticleFamilyTauxMarge { get; set; }
    public Decimal? SalePriceHt { get; set; }
    public Decimal? PurchasePriceHt { get; set; }
    public String? UnitId { get; set; }
    public String? Descom { get; set; }
    public String? DescomClear { get; set; }
    public String? CodeArticle { get; set; }
    public Boolean IsSelected { get; set; }
    public Int32? NbFiles { get; set; }
    /// <summary>
    /// False when NbFiles is null, zero or below zero; for example NbFiles 3 gives true and null
    /// gives false.
    /// </summary>
    public Boolean HasFiles => NbFiles.HasValue && NbFiles > 0;
    public Boolean IsActive { get; set; }
    /// <summary>
    /// This TauxMarge is separate from ArticleFamilyTauxMarge, and nothing in this class chooses
    /// between the two.
    /// </summary>
    public Decimal? TauxMarge { get; set; }
    public IList<ArticleCompteProduitToList>? ComptesProduit { get; set; }
}
