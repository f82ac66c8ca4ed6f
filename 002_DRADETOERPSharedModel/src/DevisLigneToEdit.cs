/*
 * One editable quote line, ordered by LineIndex and nested by LineLevel. It holds an article link,
 * description text, quantity, price, discount, VAT and computed amounts, plus layout flags for
 * options, subtotals, titles and line breaks.
 */
namespace DRADETO.ERP.Shared.Model
{
	public class DevisLigneToEdit
	{
		public int? Id { get; set; }
		public int? DevisId { get; set; }
		public int? ArticleId { get; set; }
		public int LineIndex { get; set; }
		public int LineLevel { get; set; }
		public string? LineLevelText { get; set; }

		public string? Code { get; set; }
		public string? Descom { get; set; }
		public string? DescomClear { get; set; } // Texte brut
		public decimal? Quantite { get; set; }
		/// <summary>
		/// Holds a list-shaped article object alongside ArticleId; nothing here keeps the two in
		/// sync.
		/// </summary>
		public ArticleToList? SelectedArticle { get; set; }
		public decimal? PrixUnitaireHT { get; set; }
		public decimal? TauxRemise { get; set; }
		public decimal? RemiseMontant { get; set; }

		/// <summary>
		/// These amounts are non-nullable stored values. Nothing in this class derives them from
		/// quantity, price, discount or TauxTva.
		/// </summary>
		public decimal MontantHT { get; set; }
		public decimal MontantTVA { get; set; }
		public decimal MontantTTC { get; set; }

		public int? VatRateId { get; set; }
		public decimal? TauxTva { get; set; }

		public bool IsOptional { get; set; }
		public bool IsOptionalSelected { get; set; }
		public bool HasSubTotal { get; set; }
		public bool IsTitle { get; set; }
		public int NbLineBreakBefore { get; set; }
		public int NbLineBreakAfter { get; set; }
		/// <summary>
		/// Defaults to "U", while FactureLigneToEdit defaults its Unite to an empty string.
		/// </summary>
		public string Unite { get; set; } = "U";

		public bool ACommander { get; set; }
		public int? FB_ID_F_DEVIS_LIGNE { get; set; }
	}
}
