/*
 * Client search criteria built on BaseSearchRequest: company, postal code, ClientActiveState and
 * an explicit id list, each nullable so it can stay unset.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public string? CodePostal { get; set; }
    public ClientActiveState? ActiveState { get; set; }
    public List<int>? ClientIdsToSearch { get; set; }
}
