/*
 * Id-bearing list row with optional company id, DateOnly observation date and free-text
 * observations, all nullable.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
    public class PlanningObservationToList : ObjectWithId
    {
        public int? CompanyId { get; set; }

        public DateOnly? DateObservation { get; set; }

        public string? Observations { get; set; }
    }
}
