/*
 * Accounting export search with an optional company and DateFrom/DateTo bounds, either of which
 * may be null.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ExportComptaSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
}
