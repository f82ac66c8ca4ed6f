/*
 * Adds an ERP file linked to another record through FileLinkType and LinkTableId; the using alias
 * binds FileLinkType to the Model.Enums.Enums type, which the property of the same name uses.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType;

namespace DRADETO.ERP.Shared.Model.Service;

public class ERPAppFile_AddRequest : BaseSearchRequest
{
    public ERPAppFileToEdit? ErpAppFile { get; set; }
    public string? TempFileGUID { get; set; }

    public FileLinkType? FileLinkType { get; set; }
    public int? LinkTableId { get; set; }
}
