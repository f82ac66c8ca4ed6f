/*
 * Deal search request: CompanyId is non-nullable and reads 0 when unset, while ClientId is
 * optional.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class DealSearchRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public int? ClientId { get; set; }
}
