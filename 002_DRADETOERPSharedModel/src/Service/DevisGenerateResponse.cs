/*
 * Returns the generated quote's report bytes, its new number and its saved id, each nullable.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisGenerateResponse
{
    public byte[]? OriginalReportData { get; set; }
    public string? NewDevisNumber { get; set; }
    public int? SavedItemId { get; set; }
}
