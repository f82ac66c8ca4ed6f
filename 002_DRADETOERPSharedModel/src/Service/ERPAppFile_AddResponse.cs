/*
 * Returns the id of the added ERP file, or null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ERPAppFile_AddResponse
{
    public int? AppFileId { get; set; }
}
