/*
 * Company file add request that pairs CompanyAppFileToEdit metadata with a TempFileGUID string, on
 * top of the inherited BaseSearchRequest members.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class CompanyAppFile_AddRequest : BaseSearchRequest
{
    public CompanyAppFileToEdit? CompanyAppFile { get; set; }
    public string? TempFileGUID { get; set; }
}
