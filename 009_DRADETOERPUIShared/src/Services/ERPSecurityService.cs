/*
 * Specializes SecurityService for BAuthenticatedUser, passing the HTTP client factory, account
 * store and a logger typed to this class to the base constructor, adding nothing.
 */
using Fenvanex.Framework.Net.UI.Core.Services;
using DRADETO.ERP.UI.Shared.Model;
using MapsterMapper;
using System.Net.Http;
using System.Runtime;
using Fenvanex.Framework.Net.Core.Logging;

namespace DRADETO.ERP.UI.Shared.Services;

public class ERPSecurityService(IHttpClientFactory factory, AccountStoreBase<BAuthenticatedUser> accountStore, IAppLogger<ERPSecurityService> logger) :
    SecurityService<BAuthenticatedUser>(factory, accountStore, logger);
