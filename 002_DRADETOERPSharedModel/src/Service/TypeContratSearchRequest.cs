/*
 * Extends BaseSearchRequest with an optional company id filter.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class TypeContratSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
}
