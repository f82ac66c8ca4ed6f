/*
 * Per-company default day counts for invoice due dates and quote validity. Both are nullable, so
 * unset differs from zero.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class CompanyFacturationSettingsToEdit
    {
        public int CompanyId { get; set; }
        public int? FactureEcheanceDefautJours { get; set; }
        public int? DevisValiditeDefautJours { get; set; }
    }
}
