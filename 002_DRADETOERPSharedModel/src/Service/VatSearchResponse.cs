/*
 * A search response whose items are VatToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class VatSearchResponse : BaseSearchResponse<VatToList>;
