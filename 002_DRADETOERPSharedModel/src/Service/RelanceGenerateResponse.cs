/*
 * Holds the generated relance report bytes in OriginalReportData, and these may be null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class RelanceGenerateResponse
{
    public byte[]? OriginalReportData { get; set; }
}
