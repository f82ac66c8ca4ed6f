/*
 * A search response whose items are InterventionToList entries, built on BaseSearchResponse.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionSearchResponse : BaseSearchResponse<InterventionToList>;
