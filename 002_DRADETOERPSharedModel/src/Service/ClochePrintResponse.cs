/*
 * Carries the printed cloche report as raw bytes, or null when there is none.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ClochePrintResponse
{
    public byte[]? ReportData { get; set; }
}
