/*
 * Per-company optional note texts for Factur-X output covering recovery fees, indemnity and
 * discount.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class CompanyFacturXSettingsToEdit
    {
        public int CompanyId { get; set; }
        public string? NoteFraisRecouvrement { get; set; }
        public string? NoteIndemnite { get; set; }
        public string? NoteEscompte { get; set; }
    }
}
