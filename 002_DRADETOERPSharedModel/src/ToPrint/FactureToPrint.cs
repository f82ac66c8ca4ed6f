/*
 * Print model for an invoice. It adds invoice identifiers, a delivery client, the site, internal
 * references, payment terms, the late-payment mentions and Chorus fields to the shared print base.
 * Several text fields start with default French wording, so a print shows that wording unless the
 * caller replaces it.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.ToPrint
{
    public class FactureToPrint : DocumentPrintBase
    {
        public override string DocumentTitle => "FACTURE";

        public int? Id { get; set; }
        public int CompanyId { get; set; }
        public Guid? EbpId { get; set; }
        /// <summary>
        /// Reads and writes the inherited Date; there is no separate storage.
        /// </summary>
        public DateTime DateDocument { get => Date; set => Date = value; }
        public DateTime? DateEcheance { get; set; }
        public int? ClientId { get; set; }
        public string? ClientEntete { get; set; }
        /// <summary>
        /// Kept apart from the required base Client, so the billed and delivered parties can
        /// differ.
        /// </summary>
        public ClientInfoToPrint? ClientLivre { get; set; } // Si l'adresse de livraison est renseignée

        // Notes et commentaires
        public string? NotePublique { get; set; }
        public string? NumDevisSource { get; set; }

        // Site ----
        public int? SiteId { get; set; }
        public string? SiteEntete { get; set; }
        public SiteToPrint? Site { get; set; }

        // Reference internes
        public string? ReferenceCommande { get; set; }
        public string? ReferenceContrat { get; set; }
        public string? NumeroBonLivraison { get; set; }
        public string? ReferenceProjet { get; set; }
        public int? ContractId { get; set; }
        public int? DealId { get; set; }
        public int? ExportId { get; set; }

        // Mode de règlement / facturation ---
        public string ModePaiement { get; set; } = "Virement";
        public string? Iban { get; set; }
        public string? Bic { get; set; }
        public string? NomBanque { get; set; }
        public string? ConditionsReglement { get; set; }
        public string EscompteSiPaiementAnticipe { get; set; } = "Pas d'escompte pour paiement anticipé.";

        // Mentions facturaion
        public string PenalitesRetard { get; set; } = "En cas de retard de paiement, des pénalités de retard au taux de 3 fois le taux d'intérêt légal seront appliquées (Art. L441-10 C. com.).";
        public string IndemniteRecouvrement { get; set; } = "Indemnité forfaitaire de recouvrement : 40 € (Art. L441-10 C. com.).";

        // Champs métier
        public StatutFacture Statut { get; set; }

        // Facturation divers
        public string? ChorusCodeService { get; set; }
        public string? ChorusNumeroEngagement { get; set; }


        /// <summary>
        /// Defaults to Facture, tagging a new instance as an invoice.
        /// </summary>
        public DocumentType DocumentType { get; set; } = DocumentType.Facture;
    }
}
