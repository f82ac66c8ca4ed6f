/*
 * Holds the printed paratonnerre intervention report as bytes, and the array may be null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionParatonnerrePrintResponse
{
    public byte[]? ReportData { get; set; }
}
