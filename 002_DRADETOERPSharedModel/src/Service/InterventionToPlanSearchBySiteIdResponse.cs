/*
 * A search response returning InterventionToPlan items, the same item type that
 * InterventionToPlanSearchResponse uses.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionToPlanSearchBySiteIdResponse : BaseSearchResponse<InterventionToPlan>;
