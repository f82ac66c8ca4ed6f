/*
 * Carries the invoice preview report as raw bytes, or null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class FacturePrintPreviewResponse
{
    public byte[]? ReportData { get; set; }
}
