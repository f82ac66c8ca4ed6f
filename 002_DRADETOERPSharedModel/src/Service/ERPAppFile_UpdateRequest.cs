/*
 * Updates an ERP file and its link; unlike the add request, it carries no TempFileGUID and holds
 * only the edited metadata and link fields.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType;

namespace DRADETO.ERP.Shared.Model.Service;

public class ERPAppFile_UpdateRequest : BaseSearchRequest
{
    public ERPAppFileToEdit? ErpAppFile { get; set; }

    public FileLinkType? FileLinkType { get; set; }
    public int? LinkTableId { get; set; }
}
