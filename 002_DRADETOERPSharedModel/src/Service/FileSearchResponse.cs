/*
 * Search response whose result items are typed as ERPAppFileToList.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class FileSearchResponse : BaseSearchResponse<ERPAppFileToList>
{
}
