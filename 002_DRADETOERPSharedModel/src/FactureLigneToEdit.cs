/*
 * One editable invoice line, ordered by LineIndex and NumeroLigne and nested by LineLevel. It
 * carries the same quantity, price, discount, VAT, amount and layout fields as a quote line. It
 * adds a progress percentage and the id of the quote line it came from.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class FactureLigneToEdit
    {
        public int? Id { get; set; } = null!;
        public int? FactureId { get; set; }
        public int? ArticleId { get; set; }
        /// <summary>
        /// "= null!" leaves Code null on a new instance despite its non-nullable type, so it has to
        /// be set before use.
        /// </summary>
        public string Code { get; set; } = null!;
        public int NumeroLigne { get; set; }
        /// <summary>
        /// Defaults to an empty string, unlike the "U" default on DevisLigneToEdit. A line built
        /// without copying Unite from a quote line ends up with an empty unit.
        /// </summary>
        public string Unite { get; set; } = "";
        public decimal? Quantite { get; set; }
        public decimal? TauxRemise { get; set; }
        public decimal? RemiseMontant { get; set; }
        public decimal? PrixUnitaireHT { get; set; }
        public decimal MontantHT { get; set; }
        public decimal MontantTVA { get; set; }
        public decimal MontantTTC { get; set; }
        public int? VatRateId { get; set; }
        public decimal? TauxTva { get; set; }


        public string? Descom { get; set; }
        public string? DescomClear { get; set; } // Texte brut
        public int LineIndex { get; set; }
        public int LineLevel { get; set; }
        public string? LineLevelText { get; set; }


		public bool IsOptional { get; set; }
		public bool IsOptionalSelected { get; set; }
		public bool HasSubTotal { get; set; }
        public bool IsTitle { get; set; }

        public int NbLineBreakBefore { get; set; }
		public int NbLineBreakAfter { get; set; }

		/// <summary>
		/// Starts at 100 on new lines.
		/// </summary>
		public decimal? AvancementPrct { get; set; } = 100;
        public int? FB_ID_F_FACTURE_LIGNE { get; set; }
        /// <summary>
        /// Links back to the DevisLigneToEdit this line was built from; it is null for lines with
        /// no source quote line.
        /// </summary>
        public int? SourceDevisLigneId { get; set; }
    }
}
