/*
 * Holds one dated planning observation for a company. The id is nullable, while CompanyId is a
 * plain int that starts at 0 until set.
 */
namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Planning Observation pour édition/création via Blazor/Razor
    /// </summary>
    public class PlanningObservationToEdit
    {
        // ═══════════════════════════════════════════════════════════════════
        // IDENTIFIANTS
        // ═══════════════════════════════════════════════════════════════════
        public int? Id { get; set; }

        // Multi-tenant
        public int CompanyId { get; set; }
        /// <summary>
        /// Date and text may both be null; nothing here requires either.
        /// </summary>
        public DateOnly? DateObservation { get; set; }
        public string? Observations { get; set; }
    }
}
