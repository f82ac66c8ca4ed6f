using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// DTO pour afficher les règlements dans les listes
    /// </summary>
    public class ReglementToList
    {
        /// <summary>
        /// Not derived from ObjectWithId, unlike the other list records, so it declares its own Id.
        /// </summary>
        public int Id { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// FactureId and AvoirId together decide the kind: invoice only is an invoice payment, both
        /// is an invoice settled with a credit note; credit note only matches neither flag.
        /// </summary>
        public int? FactureId { get; set; }

        public int? AvoirId { get; set; }

        public int? RibId { get; set; }

        public string? RibName { get; set; }

        /// <summary>
        /// Keeps time of day, unlike the DateOnly used for planning notes.
        /// </summary>
        public DateTime DateReglement { get; set; }

        /// <summary>
        /// Montant positif = Règlement client / Montant négatif = Remboursement client
        /// </summary>
        public decimal Montant { get; set; }

        /// <summary>
        /// IsAutomatic mirrors this flag; both read the same value.
        /// </summary>
        public bool EstAutomatique { get; set; }

        public string? Reference { get; set; }

        public string? Commentaire { get; set; }

        public string? ModeReglement { get; set; }

        // Informations sur la facture (pour affichage)
        public string? FactureNumero { get; set; }

        public decimal? FactureTotalTTC { get; set; }

        public int? FactureClientId { get; set; }

        public string? FactureClientName { get; set; }

        // Informations sur l'avoir (si applicable)
        public string? AvoirNumero { get; set; }

        public decimal? AvoirTotalTTC { get; set; }

        /// <summary>
        /// Est automatique
        /// </summary>
        public bool IsAutomatic => this.EstAutomatique;

        /// <summary>
        /// Montant du règlement
        /// </summary>
        public decimal Amount => this.Montant;

        /// <summary>
        /// Numéro de facture
        /// </summary>
        public string? InvoiceNumber => this.FactureNumero;

        /// <summary>
        /// Numéro d'avoir
        /// </summary>
        public string? AvoirNumber => this.AvoirNumero;

        /// <summary>
        /// Indique si ce règlement solde une facture/avoir
        /// </summary>
        public bool IsSoldeFactureAvecAvoir => this.AvoirId.HasValue && this.FactureId.HasValue;

        /// <summary>
        /// Indique si ce règlement est lié à une facture
        /// </summary>
        public bool IsReglementFacture => this.FactureId.HasValue && !this.AvoirId.HasValue;

        /// <summary>
        /// Indique si c'est un acompte (facture proforma)
        /// </summary>
        public bool IsAcompte { get; set; }
    }
}
