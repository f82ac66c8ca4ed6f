/*
 * Carries the quote preview report as raw bytes, or null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisPrintPreviewResponse
{
    public byte[]? ReportData { get; set; }
}
