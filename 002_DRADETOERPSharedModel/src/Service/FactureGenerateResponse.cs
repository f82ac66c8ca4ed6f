/*
 * Returns the generated invoice's report bytes, its new number and its saved id, each nullable.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class FactureGenerateResponse
{
    public byte[]? OriginalReportData { get; set; }
    public string? NewFactureNumber { get; set; }
    public int? SavedItemId { get; set; }
}
