/*
 * Adds no members to BaseSearchRequest, so only its type tells it apart.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

public class LdapUsersSearchRequest : BaseSearchRequest;
