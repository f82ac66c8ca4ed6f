/*
 * Exercises the desktop client pieces, both against the fixture's server and on their own. Against
 * the server it checks login, token refresh and logout through the security service and the shared
 * account store, and it checks that a call made with a refused access token still succeeds. On
 * their own it checks the user's rights-bit test, the routes, verbs and bodies ERPService sends,
 * strict two-way mapping of every edit model pair, and sorting an observable collection. The
 * server fixture is shared by the whole class, as xUnit class fixtures are. Each test builds its
 * own service provider, so tokens and cookies do not carry over between tests.
 */
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http.Headers;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Mapping;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Tests.Server;
using Xunit;
using static DRADETO.ERP.Shared.Enums;
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Tests.Client;

public class AuthenticatedUserTests
{
    /// <summary>
    /// Each row gives the stored rights as a long, the right asked for and the expected answer.
    /// With nothing stored, asking for None is true but asking for a real right is false. With two
    /// rights combined, asking for one of them is true. A single right does not grant a different
    /// one.
    /// </summary>
    [Theory]
    [InlineData(0L, AccessRights.None, true)]
    [InlineData(0L, AccessRights.Users_Management, false)]
    [InlineData((long)(AccessRights.Users_Management | AccessRights.Companies_Management), AccessRights.Companies_Management, true)]
    [InlineData((long)AccessRights.Users_Management, AccessRights.UserGroups_Management, false)]
    public void HasPermission_ChecksTheRightsBit(long rights, AccessRights required, bool expected)
        => Assert.Equal(expected, new BAuthenticatedUser { AccessRights = rights }.HasPermission(required));
}

/// <summary>
/// Le client ERP branché comme dans App.xaml.cs de 006, vers l'hôte d'exemple de [C].
/// </summary>
public class ClientTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Registers the mapping profiles in Mapster's global settings once, before any test of this
    /// class runs, so the global configuration used during these tests includes them.
    /// </summary>
    static ClientTests() => TypeAdapterConfig.GlobalSettings.Scan(typeof(ERPMappingProfile).Assembly);

    /// <summary>
    /// Builds a new provider that stands for one client. The account store is a singleton reachable
    /// under both its own type and its base type, so the handler, the security service and
    /// ERPService all read and write the same tokens. The named client points at the fixture
    /// server, asks for JSON, passes every request through the authenticating handler and ends on a
    /// handler with this provider's own cookie container.
    /// </summary>
    private IServiceProvider NewClient()
    {
        var services = new ServiceCollection();
        services.AddTransient(typeof(IAppLogger<>), typeof(AppLogger<>));
        services.AddSingleton<ERPAccountStore>();
        // Resolves the base type through the concrete singleton instead of registering a second
        // instance; a separate registration would give the handler a store that the tests never
        // look at.
        services.AddSingleton<AccountStoreBase<BAuthenticatedUser>>(sp => sp.GetRequiredService<ERPAccountStore>());
        // One container per provider, captured by the primary handler factory below, so every
        // primary handler built for this provider shares the same cookies.
        var cookies = new CookieContainer();
        // Transient because the HTTP client factory builds a new handler chain each time it
        // rebuilds the pipeline, and one delegating handler instance cannot sit in two chains.
        services.AddTransient<AuthenticatingHandler<BAuthenticatedUser>>();
        services.AddHttpClient("FenvanexAPI", client =>
        {
            client.BaseAddress = server.BaseAddress;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }).AddHttpMessageHandler<AuthenticatingHandler<BAuthenticatedUser>>()
          .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { CookieContainer = cookies, UseCookies = true });
        services.AddTransient<ISecurityService<BAuthenticatedUser>, ERPSecurityService>();
        services.AddSingleton<IERPService, ERPService>();
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task ERPSecurityService_LogsIn_Refreshes_AndLogsOut_ThroughTheAccountStore()
    {
        int id = await server.CreateUserAsync("gina", "Secret-6");
        var client = NewClient();
        var security = client.GetRequiredService<ISecurityService<BAuthenticatedUser>>();
        var store = client.GetRequiredService<ERPAccountStore>();

        // The wrong password is tried first, so the later assertions also show that a failed
        // attempt leaves the store logged out and does not block the next login.
        Assert.Equal((int)HttpStatusCode.Unauthorized, (await security.AuthenticateAsync("gina", "mauvais")).StatusCode);
        Assert.False(store.IsLoggedIn);

        Assert.True((await security.AuthenticateAsync("gina", "Secret-6")).IsSuccess);
        Assert.Equal((id, "Prénom Nom"), (store.CurrentUser.Id, store.CurrentUserDisplay));
        // The refresh token is kept before refreshing, so the test can show that the refresh
        // replaces it and not only that the call returned true.
        string refreshToken = store.RefreshToken;

        Assert.True(await security.RefreshTokenAsync());
        Assert.NotEqual(refreshToken, store.RefreshToken);

        await security.LogoutAsync();
        // Logout must clear the login flag, the current user and the refresh token together; the
        // tuple checks all three in one assertion.
        Assert.Equal((false, null, null), (store.IsLoggedIn, store.CurrentUser, store.RefreshToken));
    }

    [Fact]
    public async Task AuthenticatingHandler_RefreshesARefusedToken_AndReplaysTheCall()
    {
        await server.CreateUserAsync("hugo", "Secret-7");
        var client = NewClient();
        var store = client.GetRequiredService<ERPAccountStore>();
        Assert.True((await client.GetRequiredService<ISecurityService<BAuthenticatedUser>>().AuthenticateAsync("hugo", "Secret-7")).IsSuccess);
        string refreshToken = store.RefreshToken;
        // Replaces the access token with a value the server cannot accept, while the refresh token
        // stays valid, so the next protected call is first refused.
        store.AccessToken = "jeton-expire";

        // The search goes through the authenticating handler. The test takes success together with
        // two changed tokens as proof that the handler refreshed the tokens and sent the call
        // again.
        var result = await client.GetRequiredService<IERPService>().Companies_SearchAsync(new CompanySearchRequest());

        Assert.True(result.IsSuccess, result.ErrorMessage);
        Assert.NotEqual("jeton-expire", store.AccessToken);
        Assert.NotEqual(refreshToken, store.RefreshToken);
    }
}

/// <summary>
/// L'API de l'ERP n'est pas dans ce code : ERPService y est branché sur un handler qui note la requête.
/// </summary>
public class ERPRouteTests
{
    /// <summary>
    /// Stands in for the network. It records the method, the path with its query and the body text
    /// of each request, and it answers 200 with the body true to every call; the boolean check
    /// below reads that body as its data.
    /// </summary>
    private sealed class RecordingHandler : HttpMessageHandler
    {
        public List<(string Method, string Url, string Body)> Requests { get; } = [];
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add((request.Method.Method, request.RequestUri.PathAndQuery, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("true") };
        }
    }

    private sealed class Factory(HttpMessageHandler handler) : IHttpClientFactory
    {
        /// <summary>
        /// Ignores the client name and gives every caller a new client over the same recorder. The
        /// base address ends with a slash so that relative routes are appended after the api
        /// segment and do not replace it.
        /// </summary>
        public HttpClient CreateClient(string name) => new(handler) { BaseAddress = new Uri("http://127.0.0.1/api/") };
    }

    [Fact]
    public async Task ERPService_SendsTheRouteVerbQueryAndBody()
    {
        var handler = new RecordingHandler();
        var erp = new ERPService(new Factory(handler), new ERPAccountStore(), new AppLogger<ERPService>());

        Assert.True((await erp.Client_CheckSiretExists(null, "123 456")).Data);
        await erp.Cadran_MoveAsync(3, MoveDirection.Down);
        await erp.Devis_SetStatutAsync(5, StatutDevis.Accepte, new DateTime(2026, 1, 2));

        // Shows the wire format. The space in the query value is escaped as %20, and the enum in
        // the query is sent by its name. The first POST carries its arguments in the query with no
        // body. The second POST sends a JSON body with camel-case names, the enum as a number and
        // the date without an offset.
        Assert.Equal(
        [
            ("GET", "/api/clientcontroller/client/checksiretexists?siret=123%20456", null),
            ("POST", "/api/sitecontroller/cadran/move?cadranId=3&moveDirection=Down", null),
            ("POST", "/api/deviscontroller/devissetstatut", """{"devisId":5,"statut":2,"statutDate":"2026-01-02T00:00:00"}""")
        ], handler.Requests);
    }
}

public class MappingTests
{
    /// <summary>
    /// Comme App.xaml.cs de 006 : toute propriété de destination doit avoir une source ; chaque
    /// couple DTO / modèle éditable qu'ERPService convertit doit compiler dans les deux sens.
    /// </summary>
    [Fact]
    public void EveryPairERPServiceMaps_CompilesUnderTheDesktopStrictSettings()
    {
        // Uses a private configuration instead of the global one, so the strict rule cannot affect
        // other tests. With RequireDestinationMemberSource set, compiling a pair throws as soon as
        // a destination member has no source.
        var config = new TypeAdapterConfig { RequireDestinationMemberSource = true };
        config.Scan(typeof(ERPMappingProfile).Assembly);
        Type[][] pairs =
        [
            [typeof(AppCompanyRIBToEdit), typeof(BAppCompanyRIBToEdit)],
            [typeof(AppCompanyReportToEdit), typeof(BAppCompanyReportToEdit)],
            [typeof(AppCompanyToEdit), typeof(BAppCompanyToEdit)],
            [typeof(AppNumberingToEdit), typeof(BAppNumberingToEdit)],
            [typeof(AppUserGroupToEdit), typeof(BAppUserGroupToEdit)],
            [typeof(ArticleFamilyToEdit), typeof(BArticleFamilyToEdit)],
            [typeof(ArticleToEdit), typeof(BArticleToEdit)],
            [typeof(CadranToEdit), typeof(BCadranToEdit)],
            [typeof(ClientContactToEdit), typeof(BClientContactToEdit)],
            [typeof(ClientToEdit), typeof(BClientToEdit)],
            [typeof(ClocheToEdit), typeof(BClocheToEdit)],
            [typeof(CompanyAppFileToEdit), typeof(BCompanyAppFileToEdit)],
            [typeof(CompanyFacturationSettingsToEdit), typeof(BCompanyFacturationSettingsToEdit)],
            [typeof(ContactToEdit), typeof(BContactToEdit)],
            [typeof(ContratToEdit), typeof(BContratToEdit)],
            [typeof(DepartementConfigurationToEdit), typeof(BDepartementConfigurationToEdit)],
            [typeof(DevisToEdit), typeof(BDevisToEdit)],
            [typeof(ERPAppFileToEdit), typeof(BERPAppFileToEdit)],
            [typeof(ERPUserToEdit), typeof(BERPUserToEdit)],
            [typeof(FactureToEdit), typeof(BFactureToEdit)],
            [typeof(InterventionParatonnerreToEdit), typeof(BInterventionParatonnerreToEdit)],
            [typeof(InterventionToEdit), typeof(BInterventionToEdit)],
            [typeof(InterventionToPlan), typeof(BInterventionToPlan)],
            [typeof(InterventionToPlanSearchResponse), typeof(BInterventionToPlanSearchResponse)],
            [typeof(ParatonnerreToEdit), typeof(BParatonnerreToEdit)],
            [typeof(PlanningObservationToEdit), typeof(BPlanningObservationToEdit)],
            [typeof(ReglementToEdit), typeof(BReglementToEdit)],
            [typeof(RelanceToEdit), typeof(BRelanceToEdit)],
            [typeof(SiteContactToEdit), typeof(BSiteContactToEdit)],
            [typeof(SiteObservationToEdit), typeof(BSiteObservationToEdit)],
            [typeof(SiteToEdit), typeof(BSiteToEdit)],
            [typeof(StockLocationToEdit), typeof(BStockLocationToEdit)],
            [typeof(StockMovementToEdit), typeof(BStockMovementToEdit)],
            [typeof(TypeContratToEdit), typeof(BTypeContratToEdit)],
            [typeof(VatToEdit), typeof(BVatToEdit)]
        ];
        // Tries each pair in both directions. A compile that throws becomes a text such as
        // "VatToEdit -> BVatToEdit", so a failing assertion lists every broken direction at once
        // instead of stopping at the first.
        var failures = pairs.SelectMany(p => new[] { (p[0], p[1]), (p[1], p[0]) })
            .Where(p => { try { config.Compile(p.Item1, p.Item2); return false; } catch (Exception) { return true; } })
            .Select(p => $"{p.Item1.Name} -> {p.Item2.Name}");
        Assert.Empty(failures);
    }
}

public class UICoreTests
{
    [Fact]
    public void Sort_WithEqualKeys_GivesTheSortedOrder()
    {
        // The larger equal values come first, so the sort must move both pairs of equal keys past
        // each other and still produce ascending order.
        var collection = new ObservableCollection<int> { 1, 1, 0, 0 };
        collection.Sort(v => v);
        Assert.Equal(new[] { 0, 0, 1, 1 }, collection);
    }
}
