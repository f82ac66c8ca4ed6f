/*
 * Returns the intervention report bytes, the saved item id and the stored file id, each nullable.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionGenerateResponse
{
    public byte[]? ReportData { get; set; }

    public int? SavedItemId { get; set; }
    public int? AppFileId { get; set; }
}
