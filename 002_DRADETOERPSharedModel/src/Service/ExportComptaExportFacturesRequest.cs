/*
 * Invoice accounting export request: FactureIds starts empty, and ExportDate defaults to the local
 * DateTime.Now taken when the request is constructed.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ExportComptaExportFacturesRequest
{
    public int? CompanyId { get; set; }
    public List<int> FactureIds { get; set; } = new();
    public DateTime ExportDate { get; set; } = DateTime.Now;
}
