/*
 * Six concrete controllers, each a subclass of a generic framework controller fixed to
 * AuthenticatedUser and ExampleSettings, forwarding every primary-constructor parameter to the
 * base unchanged and adding no members of their own. ASP.NET Core resolves these parameters from
 * the service container each time it creates one of them for a request, so every service listed
 * must be registered there. The needs differ: only SecurityController takes ILdapManager, only the
 * security, user and file controllers take ICacheManager, and only FileController takes
 * AppFileService.
 */
using DRADETO.ERP.Shared.Model;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Cache;
using Fenvanex.Framework.Net.WebApi.Core.Controllers;
using Fenvanex.Framework.Net.WebApi.Core.LDAP;
using Fenvanex.Framework.Net.WebApi.Core.Services;
using Microsoft.Extensions.Options;

namespace Fenvanex.Example.Server;

// Un contrôleur concret par contrôleur du framework ; les routes viennent des classes de base.

public class SecurityController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager, ILdapManager ldapManager, ICacheManager cacheManager)
    : FenvanexSecurityController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager, ldapManager, cacheManager);

/// <summary>
/// Same four common services as the other controllers plus the cache manager, which goes to the
/// base in the last position.
/// </summary>
public class UserController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager, ICacheManager cacheManager)
    : FenvanexUserController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager, cacheManager);

/// <summary>
/// Only the four common services are needed here, as for the company and numbering controllers
/// below.
/// </summary>
public class UserGroupController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager)
    : FenvanexUserGroupController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager);

public class CompanyController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager)
    : FenvanexCompanyController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager);

public class NumberingController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager)
    : FenvanexNumberingController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager);

/// <summary>
/// AppFileService is asked for by its concrete generic type, so it resolves only because
/// ExampleServer registers exactly this closed type as scoped; one service instance is then shared
/// within a request.
/// </summary>
public class FileController(IAppLogger logger, IOptionsSnapshot<ExampleSettings> settings, IDbAppRepositoryBase<AuthenticatedUser> repository,
    ITokenManager<ExampleSettings, AuthenticatedUser> tokenManager, ICacheManager cacheManager, AppFileService<AuthenticatedUser, ExampleSettings> fileService)
    : FenvanexFileController<AuthenticatedUser, ExampleSettings>(logger, settings, repository, tokenManager, cacheManager, fileService);
