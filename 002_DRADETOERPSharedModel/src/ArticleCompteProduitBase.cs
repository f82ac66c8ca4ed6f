
/*
 * Shared shape of an article's revenue-account link: article id, optional VAT rate id and value,
 * account code and a default flag.
 */
namespace DRADETO.ERP.Shared.Model
{
    public abstract class ArticleCompteProduitBase
    {
        public int? Id { get; set; }
        public int ArticleId { get; set; }
        public int? VatRateId { get; set; }
        public decimal? VatRate { get; set; }
        public string CompteProduit { get; set; }
        public bool IsDefault { get; set; }
    }
}
