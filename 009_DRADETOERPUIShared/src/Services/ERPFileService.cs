/*
 * Specializes FileService for BAuthenticatedUser, passing the HTTP client factory, account store,
 * logger and mapper unchanged to the base constructor and adding nothing.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services;
using DRADETO.ERP.UI.Shared.Model;
using MapsterMapper;
using System.Net.Http;
using System.Runtime;

namespace DRADETO.ERP.UI.Shared.Services;

public class ERPFileService(IHttpClientFactory factory, AccountStoreBase<BAuthenticatedUser> store, IAppLogger logger, IMapper mapper) :
    FileService<BAuthenticatedUser>(factory, store, logger, mapper);
