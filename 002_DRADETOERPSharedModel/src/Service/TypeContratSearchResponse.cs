/*
 * A search response whose items are TypeContratToList entries.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class TypeContratSearchResponse : BaseSearchResponse<TypeContratToList>;
