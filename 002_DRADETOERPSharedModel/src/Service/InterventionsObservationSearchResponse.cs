/*
 * A search response whose items are InterventionObservationToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionsObservationSearchResponse : BaseSearchResponse<InterventionObservationToList>;
