/*
 * Editable quote header with numbering, dates, status, and separate contracting and billed
 * clients, each with a header text and address id. It also holds site, users, notes, payment mode,
 * RIB, totals, its lines, and three attachment lists that start empty.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model
{
	public class DevisToEdit
	{
		public int? Id { get; set; }
		/// <summary>
		/// A non-nullable int, so an unset company reads as 0.
		/// </summary>
		public int CompanyId { get; set; }
		public string? NumeroDevis { get; set; }
		/// <summary>
		/// A non-nullable DateTime, so an unset quote date is DateTime.MinValue rather than null.
		/// </summary>
		public DateTime DateDevis { get; set; }
		public DateTime? DateValidite { get; set; }
		public StatutDevis Statut { get; set; }
		public DateTime? StatutDate { get; set; }
		public int? ClientId_Contractant { get; set; }
		public string? ClientEntete_Contractant { get; set; }
		public int? AdresseId_Contractant { get; set; }
		/// <summary>
		/// The billed client is kept apart from the contracting client, so a quote can bill a
		/// different client than the one contracting.
		/// </summary>
		public int? ClientId_Facture { get; set; }
		public string? ClientEntete_Facture { get; set; }
		public int? AdresseId_Facture { get; set; }
		public int? SiteId { get; set; }
		public string? SiteEntete { get; set; }
		public int? UserId { get; set; }
		public int? SellerUserId { get; set; }
		public string? Objet { get; set; }
		public string? NotePublique { get; set; }
		public string? NotePrivee { get; set; }
		public string? CommentaireProduction { get; set; } // Note for Production/Planning
		public int? PaymentModeId { get; set; }
		public int? RibId { get; set; }
		/// <summary>
		/// Stored totals; this class does not recompute them from Lignes.
		/// </summary>
		public decimal TotalHT { get; set; }
		public decimal TotalTVA { get; set; }
		public decimal TotalTTC { get; set; }
		public DateTime? DateAlerte { get; set; }
		public short? StatutAlerte { get; set; }
		public int? OriginalAppFileId { get; set; }
		public int? FB_ID_F_DEVIS { get; set; }
		public List<DevisLigneToEdit> Lignes { get; set; } = new();
		public List<DevisAppFileToList> Attachments { get; set; } = new();
		public List<DevisAppFileToList> GeneralAttachments { get; set; } = new(); // For AppFile (Annexes)
		public List<DevisAppFileToList> ArticleAttachments { get; set; } = new(); // For Desc_Off1
	}
}
