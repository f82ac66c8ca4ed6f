/*
 * Contact search request that adds nothing to the criteria it inherits from BaseSearchRequest.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ContactSearchRequest : BaseSearchRequest
{
}
