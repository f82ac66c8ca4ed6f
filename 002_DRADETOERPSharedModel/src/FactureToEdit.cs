/*
 * Editable invoice header. It holds numbering, dates, document type, client, references, bank
 * details, payment terms, status, legal mention texts, global discount, totals and currency. It
 * also holds links to contract, deal, export, site, source quote and intervention, and Chorus Pro
 * tracking fields. Its lines, VAT recap table and attachment lists start empty.
 */
using static DRADETO.ERP.Shared.Enums;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model
{
    public class FactureToEdit
    {
        public int? Id { get; set; } = null!;
		public int CompanyId { get; set; }


		public Guid? EbpId { get; set; }

        // Identification
        public string? NumeroDocument { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset document date is DateTime.MinValue.
        /// </summary>
        public DateTime DateDocument { get; set; }
        public DateTime? DateEcheance { get; set; }
        /// <summary>
        /// Defaults to Facture; the same class carries other document types through this enum.
        /// </summary>
        public DocumentType DocumentType { get; set; } = DocumentType.Facture;

        // Client & Destinataire
        public int? ClientId { get; set; }
        public string? ClientEntete { get; set; }
        public int? AdresseId { get; set; }
 

        // Références
        public string? ReferenceCommande { get; set; }
        public string? ReferenceContrat { get; set; }
        public string? NumeroBonLivraison { get; set; }
        public string? ReferenceProjet { get; set; }
        public string? Objet { get; set; }
        public string? NotePrivee { get; set; }
        public string? NotePublique { get; set; }

        // Paiement & Banque
        public string? Iban { get; set; }
        public string? Bic { get; set; }
        public string? NomBanque { get; set; }
        /// <summary>
        /// A string defaulting to "30", unlike the int PaymentModeId used on quotes.
        /// </summary>
        public string ModePaiement { get; set; } = "30";
        public string? ConditionsReglement { get; set; }
        public StatutFacture Statut { get; set; }
        /// <summary>
        /// Non-nullable, so an invoice with no payment recorded reads as 0.
        /// </summary>
        public decimal MontantDejaPaye { get; set; }

        // Mentions Légales Visuelles
        public string? EscompteSiPaiementAnticipe { get; set; }
        public string? PenalitesRetard { get; set; }
        public string? IndemniteRecouvrement { get; set; }

        // Calculs Globaux
        public decimal? RemiseGlobaleMontant { get; set; } = null!;
        public decimal? RemiseGlobalePrct { get; set; } = null!;
        public decimal? TotalHTAvantRemise { get; set; } = null!;
        /// <summary>
        /// Stored totals; nothing in this class computes them, or NetAPayer, from Lignes, TableTva
        /// or MontantDejaPaye.
        /// </summary>
        public decimal TotalHT { get; set; }
        public decimal TotalTVA { get; set; }
        public decimal TotalTTC { get; set; }
        public decimal NetAPayer { get; set; }

        // Devise & Contexte
        public string Devise { get; set; } = "EUR";

        // Liens
        public int? ContractId { get; set; }
        public int? DealId { get; set; }
        public int? ExportId { get; set; }
        public int? RibId { get; set; }
        public DateTime? StatutDate { get; set; }
        public int? SiteId { get; set; }
        public string? SiteEntete { get; set; }
		public int? SourceDevisId { get; set; }

		// ---------------------------------------------------------
		// Chorus Pro & Electronic Invoicing
		// ---------------------------------------------------------
		public string? ChorusCodeService { get; set; }
		public string? ChorusNumeroEngagement { get; set; }
		public string? ChorusIdFacture { get; set; }
		public string? ChorusStatut { get; set; }
		public DateTime? ChorusDateIntegration { get; set; }
        public int? OriginalAppFileId { get; set; }
        public int? FB_ID_F_FACTURE { get; set; }
        public int? InterventionId { get; set; }


		// Colonnes & Collections
		public List<FactureLigneToEdit> Lignes { get; set; } = new();
        /// <summary>
        /// Per-rate VAT summary rows for this invoice, kept apart from the line-level VAT fields.
        /// </summary>
        public List<FactureTvaRecapToEdit> TableTva { get; set; } = new();
        public List<FactureAppFileToList> Attachments { get; set; } = new();
        public List<FactureAppFileToList> GeneralAttachments { get; set; } = new(); // For AppFile (Annexes)
        public List<FactureAppFileToList> ArticleAttachments { get; set; } = new(); // For Desc_Off1
	}
}
