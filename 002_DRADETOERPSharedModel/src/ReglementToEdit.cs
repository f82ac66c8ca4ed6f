namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Règlement pour édition/création
    /// </summary>
    public class ReglementToEdit
    {
        public int? Id { get; set; }

        // Multi-tenant
        public int CompanyId { get; set; }

        // Relations (une seule doit être renseignée selon le type)
        public int? FactureId { get; set; }
        public int? AvoirId { get; set; }

        // Données du règlement
        public int? RibId { get; set; }
        /// <summary>
        /// Not nullable, so a new payment starts at zero.
        /// </summary>
        public decimal Montant { get; set; }
        /// <summary>
        /// Defaults to the local date at midnight when the object is created.
        /// </summary>
        public DateTime DateReglement { get; set; } = DateTime.Today;
        /// <summary>
        /// Marks payments recorded automatically rather than by hand.
        /// </summary>
        public bool EstAutomatique { get; set; }

        // Informations optionnelles
        public string? Reference { get; set; }
        public string? Commentaire { get; set; }
        public string? ModeReglement { get; set; }
    }
}
