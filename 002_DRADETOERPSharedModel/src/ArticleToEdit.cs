
/*
 * Holds an article's editable fields: prices before tax, family, unit, margin and code. It also
 * carries its revenue-account links.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ArticleToEdit
    {
        public int? Id { get; set; }
        public int CompanyId { get; set; }
        public string Caption { get; set; }
        public int? ArticleFamilyId { get; set; }
        public decimal? SalePriceHt { get; set; }
        public decimal? PurchasePriceHt { get; set; }
        public string UnitId { get; set; }
        public string Descom { get; set; }
        public string DescomClear { get; set; }
        public string CodeArticle { get; set; }
        public decimal? TauxMarge { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Not initialized, so it stays null until a caller assigns a list.
        /// </summary>
        public IList<ArticleCompteProduitToEdit> ComptesProduit { get; set; }
    }
}
