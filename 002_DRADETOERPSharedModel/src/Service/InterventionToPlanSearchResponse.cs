/*
 * A search response of InterventionToPlan items, shaped like the by-site response.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionToPlanSearchResponse : BaseSearchResponse<InterventionToPlan>;
