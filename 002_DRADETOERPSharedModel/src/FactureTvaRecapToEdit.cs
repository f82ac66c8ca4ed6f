
/*
 * One VAT recap row of an invoice, holding a category code that defaults to "S", a rate, a taxable
 * base, a VAT amount and an optional exemption label.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class FactureTvaRecapToEdit
    {
        public int? Id { get; set; } = null!;
        public int? FactureId { get; set; }
        public string CodeCategorie { get; set; } = "S";
        public decimal Taux { get; set; }
        public decimal BaseHT { get; set; }
        public decimal MontantTva { get; set; }
        public string? LibelleExoneration { get; set; }
    }
}
