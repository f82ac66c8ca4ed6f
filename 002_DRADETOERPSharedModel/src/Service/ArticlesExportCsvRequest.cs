/*
 * CSV export request for one company's articles, with a flag to include inactive articles.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ArticlesExportCsvRequest : BaseSearchRequest
{
    public int CompanyId { get; set; }

    public bool ExportInactives { get; set; }
}
