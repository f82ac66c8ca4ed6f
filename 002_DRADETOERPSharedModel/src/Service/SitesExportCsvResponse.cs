/*
 * Holds the export as an optional list of CSV line strings.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class SitesExportCsvResponse
{
    public List<string>? CsvLines { get; set; }
}
