/*
 * Abstract base for printable commercial documents, holding the issuer, client, number, date,
 * currency, lines, VAT recap and totals, while each subclass supplies its title. The flag
 * properties scan Lignes on every read, so they follow the list as it is at that moment. The
 * totals are plain settable values and nothing here computes them from the lines.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint
{

    public abstract class DocumentPrintBase
    {
        public abstract string DocumentTitle { get; }

         /// <summary>
         /// Being required, Emetteur, Client and NumeroDocument must be set in every object
         /// initializer, or the code does not compile.
         /// </summary>
         public required CompanyToPrint Emetteur { get; set; }
         public required ClientInfoToPrint Client { get; set; }

         public required string NumeroDocument { get; set; }
         public DateTime Date{ get; set; }
         public string? Objet{ get; set; }
         public string? CommentaireGlobal { get; set; }

         public string Devise { get; set; } = "EUR";

         public List<DocumentLinePrint> Lignes { get; set; } = new();

         public bool LignesHaveUnit
        {
            get
            {
                // Whitespace-only units count as absent; Unite reads UniteMesure, so a line left
                // with its default "" unit does not raise the flag.
                if (Lignes.Any(o => !string.IsNullOrWhiteSpace(o.Unite)))
                    return true;
                return false;
            }
        }

        public bool LignesHaveRemise
        {
            get
            {
                // Only strictly positive discount amounts count; null, zero and negative amounts
                // are ignored.
                if (Lignes.Any(o => o.RemiseMontant.HasValue && o.RemiseMontant.Value > 0))
                    return true;
                return false;
            }
        }
        public bool LignesHaveOption
        {
            get
            {
                if (Lignes.Any(o => o.IsOptional))
                    return true;
                return false;
            }
        }

        public bool LignesHaveAvancement
        {
            get
            {
                // Any non-null percentage counts, including 0.
                if (Lignes.Any(o => o.AvancementPrct.HasValue))
                    return true;
                return false;
            }
        }

        public List<TvaRecap> TableauTva { get; set; } = new();

        // Les 3 premières lignes de TVA pour affichage dans le bas l'entête du document
        public TvaRecap? TvaLigne1 => TableauTva?.ElementAtOrDefault(0);
        public TvaRecap? TvaLigne2 => TableauTva?.ElementAtOrDefault(1);
        /// <summary>
        /// With fewer than three recap entries the missing slots are null; for example, two VAT
        /// rates leave TvaLigne3 null.
        /// </summary>
        public TvaRecap? TvaLigne3 => TableauTva?.ElementAtOrDefault(2);

        // Remise globale éventuelle
        public decimal? RemiseGlobaleMontant { get; set; }
        public decimal? RemiseGlobalePrct { get; set; }

        public decimal? TotalHTAvantRemise { get; set; } // à afficher si remise globale

        public decimal TotalHTHorsOptions { get; set; }
        public decimal TotalHTOptionsSelectionnees { get; set; }
        public decimal TotalHTOptionsNonSelectionnees { get; set; } // informatif
        /// <summary>
        /// Nothing enforces this sum; it holds only if the caller sets the three values that way.
        /// </summary>
        public decimal TotalHT { get; set; } // = TotalHTHorsOptions + Options sélectionnées
        public decimal TotalTVA { get; set; }
        public decimal TotalTTC { get; set; }

        public decimal MontantDejaPaye { get; set; }
        public decimal NetAPayer { get; set; }

        public string? MentionsLegales { get; set; }
    }

}
