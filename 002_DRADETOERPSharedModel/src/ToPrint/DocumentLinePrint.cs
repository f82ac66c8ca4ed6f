namespace DRADETO.ERP.Shared.Model.ToPrint
{
    /// <summary>
    /// One printable line of a quote or invoice. The flags below decide which kind of row it
    /// renders as.
    /// </summary>
    public class DocumentLinePrint
    {
        public int? Id { get; set; }
        public int? DocumentId { get; set; }
        public int NumeroLigne { get; set; }
        public int? ArticleId { get; set; }
        public string? CodeArticle { get; set; }
        public string? ReferenceProduit { get; set; }
        public string? ReferenceAcheteur { get; set; }

        public string? DescriptionComplementaire { get; set; }
        public DateTime? DateDebutService { get; set; }
        public DateTime? DateFinService { get; set; }
        public decimal? Quantite { get; set; }

        public string UniteMesure { get; set; } = "";
        /// <summary>
        /// Unite and UniteMesure share one backing value. Assigning null through Unite stores null
        /// even though UniteMesure starts as "".
        /// </summary>
        public string? Unite
        {
            get => this.UniteMesure;
            set => this.UniteMesure = value;
        }

        public decimal? PrixCatalogueHT { get; set; }
        public decimal? TauxRemise { get; set; }
        public decimal? RemiseMontant { get; set; }
        public decimal? PrixUnitaireHT { get; set; }
        public decimal? AvancementPrct { get; set; }
        public decimal MontantHT { get; set; }
        public decimal? TauxTva { get; set; }

        public string? Notes { get; set; }

        /// <summary>
        /// Descom renvoyée par le web service EBP ; elle peut contenir des balises HTML.
        /// </summary>
        public string? Descom { get; set; }

        /// <summary>
        /// Descom sans balise HTML.
        /// </summary>
        public string? DescomClear { get; set; }

        /// <summary>
        /// Designation d'impression : Descom si renseignée, sinon DescomClear
        /// </summary>
        public string? Designation => Descom ?? DescomClear ?? "";

        public decimal MontantTVA { get; set; }
        public decimal MontantTTC { get; set; }
        /// <summary>
        /// This maps unit codes to short French labels. C62 prints as nothing, and any code not
        /// listed prints unchanged.
        /// </summary>
        public string? LibelleUnite
        {
            get
            {
                if (this.UniteMesure == "C62")
                    return "";
                if (this.UniteMesure == "HUR")
                    return "h";
                if (this.UniteMesure == "DAY")
                    return "j";
                if (this.UniteMesure == "MON")
                    return "mois";
                if (this.UniteMesure == "KGM")
                    return "kg";
                if (this.UniteMesure == "MTR")
                    return "m";
                if (this.UniteMesure == "MTK")
                    return "m²";
                if (this.UniteMesure == "LTR")
                    return "L";
                else
                    return this.UniteMesure;
            }
        }

        /// <summary>
        /// Niveau hiérarchique de la ligne.
        /// Exemple :
        /// 1 -> titre principal
        /// 2 -> sous-partie
        /// 3 -> sous-sous-partie
        /// null -> ligne standard
        /// </summary>
        public int? LineLevel { get; set; }

        /// <summary>
        /// Valeur textuelle du niveau si besoin d'affichage custom.
        /// Exemple : "A", "A.1", "A.1.2"
        /// </summary>
        public string? LineLevelText { get; set; }

        /// <summary>
        /// Indique si une ligne de sous total doit être affiché pour cette ligne
        /// </summary>
        public bool HasSubTotal { get; set; }

        public bool IsTitle { get; set; }
        public bool IsOptional { get; set; }
        public bool IsOptionalSelected { get; set; }
        /// <summary>
        /// A non-optional line always counts toward the total, and an optional line counts only
        /// when it is selected.
        /// </summary>
        public bool IsIncludedInTotal => !IsOptional || IsOptionalSelected;
        public bool IsSubTotal { get; set; }
        public bool IsTotal { get; set; }
        public bool IsEmpty { get; set; }
        public bool DocumenHasOptions { get; set; }

        // Differents types de ligne à afficher

        public bool IsSubTotalTitle => !IsSubTotal && !IsTotal && !IsEmpty && HasSubTotal;
        public bool IsStandardTitle => !IsSubTotal && !IsTotal && !IsEmpty && !IsSubTotalTitle && IsTitle;
        /// <summary>
        /// A line with no quantity and no unit price, either null or 0, prints as a comment. For
        /// example, Quantite 0 with PrixUnitaireHT null is a comment, but Quantite 2 with price 0
        /// is standard.
        /// </summary>
        public bool IsComment => !IsSubTotal && !IsTotal && !IsEmpty && !IsSubTotalTitle && !IsTitle && (Quantite == 0 || Quantite == null) && (PrixUnitaireHT == 0 || PrixUnitaireHT == null);
        /// <summary>
        /// Standard is the fallback for any line that is not a total, subtotal, empty line, title
        /// or comment.
        /// </summary>
        public bool IsStandard => !IsSubTotal && !IsTotal && !IsSubTotalTitle && !IsStandardTitle && !IsComment && !IsEmpty;
    }
}
