/*
 * Extends BaseSearchRequest with a required company id and a SiteExportType that selects the kind
 * of export.
 */
using static DRADETO.ERP.Shared.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class SitesExportCsvRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }
    public SiteExportType ExportType { get; set; }
}
