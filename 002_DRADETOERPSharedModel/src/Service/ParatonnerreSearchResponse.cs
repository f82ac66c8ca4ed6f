/*
 * A search response whose items are ParatonnerreToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ParatonnerreSearchResponse : BaseSearchResponse<ParatonnerreToList>;
