/*
 * Carries the exported articles as CSV text lines; the list may be null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ArticlesExportCsvResponse
{
    public List<string>? CsvLines { get; set; }
}
