/*
 * Returns the id of the edited company file, or null.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class CompanyAppFile_EditResponse
{
    public int? AppFileId { get; set; }
}
