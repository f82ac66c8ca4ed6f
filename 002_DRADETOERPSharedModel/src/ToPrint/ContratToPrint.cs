// ERP.Shared/Model/ToPrint/ContratToPrint.cs

using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model.ToPrint
{
    /// <summary>
    /// Maintenance contract print model with document type code 6. Clauses starts as an empty list,
    /// so it is never null unless a caller assigns null.
    /// </summary>
    public class ContratToPrint : DocumentPrintBase
    {
        // Titre externalisé (contrats en seront surchargés côté PDF)
        public override string DocumentTitle => "CONTRAT DE MAINTENANCE";

        public int? Id { get; set; }
        public int CompanyId { get; set; }
        public short DocumentType { get; set; } = 6;

        public string? ObjetContrat { get; set; }
        public string? MentionSignatureEmetteur { get; set; }
        public string? MentionSignatureClient { get; set; }

        /// <summary>
        /// Clauses du contrat (article, titre et contenu).
        /// </summary>
        public List<ContratClausePrint> Clauses { get; set; } = new();
    }

    /// <summary>
    /// Clause d'un contrat (article, titre, contenu).
    /// </summary>
    public class ContratClausePrint
    {
        /// <summary>
        /// Article number, title and content are all optional text.
        /// </summary>
        public string? NumeroArticle { get; set; }
        public string? TitreArticle { get; set; }
        public string? ContenuArticle { get; set; }
    }
}
