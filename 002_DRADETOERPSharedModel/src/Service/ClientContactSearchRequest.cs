/*
 * Search request for client contacts, optionally restricted to one client.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class ClientContactSearchRequest : BaseSearchRequest
{
    public int? ClientId { get; set; }
}
