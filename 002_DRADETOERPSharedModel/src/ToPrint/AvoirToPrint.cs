// ERP.Shared/Model/ToPrint/AvoirToPrint.cs

namespace DRADETO.ERP.Shared.Model.ToPrint
{
    /// <summary>
    /// Avoir (note de crédit) prêt à imprimer.  Structure identique à
    /// <see cref="FactureToPrint"/> moins les éléments de paiement.
    /// </summary>
    public class AvoirToPrint : DocumentPrintBase
    {
        // ——— titre externalisé ———
        public override string DocumentTitle => "AVOIR";

        // ———— entête ————
        public int? Id { get; set; }
        /// <summary>
        /// Credit note print model. DocumentType defaults to 3, and DateDocument reads and writes
        /// the base Date, so setting either one changes both.
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// Preset type code for credit notes; changing it would make this print as another document
        /// type.
        /// </summary>
        public short DocumentType { get; set; } = 3;   // ← d’office

        /// <summary>
        /// Numéro de facture d’origine (si l’avoir fait suite à une facture)
        /// – facultatif mais souvent imprimé.
        /// </summary>
        public string? NumeroFactureOrigine { get; set; }

        /// <summary>Date d’émission de l’avoir.</summary>
        public DateTime DateDocument { get => Date; set => Date = value; }

        /// <summary>Date d’échéance (rarement utilisée mais conservée par cohérence).</summary>
        public DateTime? DateEcheance { get; set; }

        /// <summary>Mention libre (motif, objet…).</summary>
        public string? NotePublique { get; set; }

        // ———— site ————
        public int? SiteId { get; set; }
        /// <summary>
        /// Printed site heading, kept beside the structured Site.
        /// </summary>
        public string? SiteEntete { get; set; }
        public SiteToPrint? Site { get; set; }
    }
}
