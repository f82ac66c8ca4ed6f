/*
 * Company file edit request carrying the CompanyAppFileToEdit; unlike the add request, it has no
 * TempFileGUID.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class CompanyAppFile_EditRequest : BaseSearchRequest
{
    public CompanyAppFileToEdit? CompanyAppFile { get; set; }
}
