/*
 * Extends BaseSearchRequest with an optional paratonnerre id filter.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ParatonnerreDescenteSearchRequest : BaseSearchRequest
{
    public int? ParatonnerreId { get; set; }
}
