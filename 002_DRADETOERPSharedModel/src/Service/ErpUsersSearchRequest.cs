/*
 * ERP user search with an optional company filter; IsTechnicien is a nullable bool, so true, false
 * and unset are three distinct values.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ErpUsersSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public bool? IsTechnicien { get; set; }
}
