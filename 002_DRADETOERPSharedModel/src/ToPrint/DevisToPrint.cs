/*
 * Print model for a quote. It adds quote identifiers, the contracting and billed clients, the
 * site, notes, the payment mode and bank details to the shared print base. DateDevis keeps no
 * value of its own and reads and writes the inherited Date.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.ToPrint
{
    public class DevisToPrint : DocumentPrintBase
    {
        public override string DocumentTitle => "DEVIS";

        public int? Id { get; set; }
        public int CompanyId { get; set; }
        public DateTime DateDevis { get => Date; set => Date = value; }
        public DateTime? DateValidite { get; set; }

        // Client ----
        public int? ClientId_Contractant { get; set; }
        public string? ClientEntete_Contractant { get; set; }
        public int? ClientId_Facture { get; set; }
        public string? ClientEntete_Facture { get; set; }
        public ClientInfoToPrint? ClientFacture { get; set; }


        // Site ----
        public int? SiteId { get; set; }
        public string? SiteEntete { get; set; }
        public SiteToPrint? Site { get; set; }

        // Notes et commentaire ---
        public string? NotePublique { get; set; }
        public string? CommentaireProduction { get; set; }

        // Mode de règlement ----
        public int? PaymentModeId { get; set; }
        public string? ModePaiement { get; set; }

        public int? RibId { get; set; }
        public string? Iban { get; set; }
        public string? Bic { get; set; }
        public string? NomBanque { get; set; }

        public bool IsDuplicata { get; set; }
        /// <summary>
        /// True as soon as one line in Lignes is optional. It uses the same test as the base
        /// LignesHaveOption and is false for an empty list.
        /// </summary>
        public bool HasOptions => Lignes.Any(o => o.IsOptional);
        /// <summary>
        /// Defaults to Devis, so a new instance is tagged as a quote unless the caller changes it.
        /// </summary>
        public DocumentType DocumentType { get; set; } = DocumentType.Devis;
    }
}
