/*
 * A search response whose items are ParatonnerreDescenteToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ParatonnerreDescenteSearchResponse : BaseSearchResponse<ParatonnerreDescenteToList>;
