/*
 * Returns the id of the added company file; it is nullable, so a response can carry no id.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class CompanyAppFile_AddResponse
{
    public int? AppFileId { get; set; }
}
