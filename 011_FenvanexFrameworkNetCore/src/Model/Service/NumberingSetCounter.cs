using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.Service
{
    /// <summary>
    /// Sets a counter to a given value for a type, company and fiscal year.
    /// </summary>
    public class NumberingSetCounterRequest
    {
        public short? DocumentType { get; set; }
        public int? CompanyId { get; set; }

        /// <summary>
        /// Date du début de l'exercice fiscal correspondant à la date demandée lors de la requête.
        /// S'il n'y a pas de mois de début d'exercice fiscal, la date devrait typiquement être la
        /// date du 1er janvier de l'année en cours.
        /// </summary>
        public DateTime? DocumentDate { get; set; }
        /// <summary>
        /// Value to store as the counter; CounterValue in the response reports the value that was
        /// set.
        /// </summary>
        public int? CounterValueToSet { get; set; }
    }

    /// <summary>
    /// Same shape as the next-number response, so callers can read both alike.
    /// </summary>
    public class NumberingSetCounterResponse
    {
        /// <summary>
        /// Last value of counter that was set
        /// </summary>
        public int? CounterValue { get; set; }
        public CounterInitialisationMode? CounterInitialisationMode { get; set; }
        public string? NumberFormat { get; set; }
        /// <summary>
        /// Date du début de l'exercice fiscal correspondant à la date demandée lors de la requête.
        /// S'il n'y a pas de mois de début d'exercice fiscal, la valeur sera null.
        /// </summary>
        public DateTime? FiscalYearStartDate { get; set; }

    }
}
