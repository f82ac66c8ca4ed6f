/*
 * Editable client type with display and print names, a usage count, and an active flag that
 * defaults to true.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ClientTypeToEdit
    {
        public int? Id { get; set; } = null!;
        public bool IsActive { get; set; } = true;
        public string? TypeNom { get; set; }
        public string? TypeImpression { get; set; }
        public int NbUsage { get; set; }
    }
}
