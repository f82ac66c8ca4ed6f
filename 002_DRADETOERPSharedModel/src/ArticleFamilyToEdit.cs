
/*
 * Holds an article family's editable fields: owning company, caption and optional margin rate.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ArticleFamilyToEdit
    {
        public int? Id { get; set; }
        public int CompanyId { get; set; }
        public string Caption { get; set; }
        public decimal? TauxMarge { get; set; }
    }
}
