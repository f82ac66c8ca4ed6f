/*
 * File search keyed on a FileLinkType with an optional FileLinkId and SubFileLinkTypes;
 * FileLinkType is not nullable, so it holds the enum's zero value when unset.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType;

namespace DRADETO.ERP.Shared.Model.Service;

public class FileSearchRequest : BaseSearchRequest
{
    public FileLinkType FileLinkType { get; set; }
    public int? FileLinkId { get; set; }

    public List<FileLinkType>? SubFileLinkTypes { get; set; }
}
