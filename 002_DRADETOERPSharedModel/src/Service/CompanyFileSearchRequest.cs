/*
 * Search request for company files, optionally restricted to one company.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class CompanyFileSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
}
