/*
 * One overdue invoice entry for a payment reminder, with its dates, its original, paid and due
 * amounts, and the days late, all set by the caller.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint
{
    public class FactureRelancee
    {
        public required string NumeroFacture { get; set; }
        public DateTime DateFacture { get; set; }
        public DateTime DateEcheance { get; set; }
        public string? ModeReglement { get; set; }

        public decimal MontantOriginalTTC { get; set; }
        public decimal MontantDejaRegle { get; set; }
        public decimal MontantDu { get; set; }
        public int JoursRetard { get; set; }
    }
}
