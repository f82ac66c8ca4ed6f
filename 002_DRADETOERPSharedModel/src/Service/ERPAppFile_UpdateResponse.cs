/*
 * Returns the id of the updated ERP file, or null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ERPAppFile_UpdateResponse
{
    public int? AppFileId { get; set; }
}
