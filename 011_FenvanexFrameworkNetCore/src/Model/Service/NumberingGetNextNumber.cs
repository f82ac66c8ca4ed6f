using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Asks for the next document number of a type for a company.
    /// </summary>
    public class NumberingGetDocumentNumberRequest
    {
        public short? DocumentType { get; set; }
        public int? CompanyId { get; set; }

        /// <summary>
        /// Date du document. Utilisée pour déterminer l'exercice fiscal et l'année dans la mise
        /// en forme du numéro résultant. Si null, "now" sera utilisé.
        /// </summary>
        public DateTime? DocumentDate { get; set; }

        /// <summary>
        /// Si 'true', ne met pas à jour le compteur de la numérotation
        /// </summary>
        public bool Previsualise { get; set; }
    }
    /// <summary>
    /// Set Previsualise to true to read a number without moving the counter; FiscalYearStartDate is
    /// null when no fiscal start month is set.
    /// </summary>
    public class NumberingGetDocumentNumberResponse
    {
        /// <summary>
        /// Last value of counter that was used to make the numbering, before current incrementation
        /// </summary>
        public int? CounterValue { get; set; }
        /// <summary>
        /// Mode used to reset the counter, returned with the format so the caller can format the
        /// number.
        /// </summary>
        public CounterInitialisationMode? CounterInitialisationMode { get; set; }
        public string? NumberFormat { get; set; }
        /// <summary>
        /// Date du début de l'exercice fiscal correspondant à la date demandée lors de la requête.
        /// S'il n'y a pas de mois de début d'exercice fiscal, la valeur sera null.
        /// </summary>
        public DateTime? FiscalYearStartDate { get; set; }
    }
}
