/*
 * Holds the printed intervention report as bytes, and the array may be null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionPrintResponse
{
    public byte[]? ReportData { get; set; }
}
