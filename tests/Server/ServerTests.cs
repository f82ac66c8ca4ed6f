/*
 * Tests the example server host against a freshly created PostgreSQL database, through its
 * repository and over HTTP through the security client. ServerFixture creates a uniquely named
 * database, runs the schema script into it, picks a free loopback port and starts the host with
 * the connection string and a failed-login limit passed as command-line configuration. xUnit
 * shares one fixture across every test in ServerTests and disposes it afterwards, which stops the
 * host and drops the database. Because the database is shared, each test creates its own user
 * name. Tests then read raw columns with ScalarAsync or log in through TestSecurityService, whose
 * tokens and current user land in _store.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using DRADETO.ERP.Shared.Model;
using Fenvanex.Example.Server;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Tests.Server;

/// <summary>
/// Une base neuve créée depuis 005/sql/schema.sql et l'hôte d'exemple démarré sur 127.0.0.1 (port libre).
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    private const string Admin = "Host=localhost;Port=5432;Username=erp;Password=erp;Database=postgres";
    /// <summary>
    /// The name is "erp_test_" plus 12 lowercase hex digits of a GUID. It holds only letters,
    /// digits and underscores, so it can be placed unquoted in CREATE and DROP DATABASE.
    /// </summary>
    private readonly string _db = "erp_test_" + Guid.NewGuid().ToString("N")[..12];
    private WebApplication _app;
    public string ConnectionString => $"Host=localhost;Port=5432;Username=erp;Password=erp;Database={_db}";
    public Uri BaseAddress { get; private set; }
    /// <summary>
    /// The host receives this as AppSettings:MaxFailedLoginAttempts, and the lockout test loops
    /// exactly this many failures.
    /// </summary>
    public const int MaxFailedLoginAttempts = 3;

    public async Task InitializeAsync()
    {
        // The new database does not exist yet, so CREATE DATABASE runs from a connection to the
        // postgres database. That connection is closed before the schema is loaded.
        await using (var admin = new NpgsqlConnection(Admin))
        {
            await admin.OpenAsync();
            await new NpgsqlCommand($"CREATE DATABASE {_db}", admin).ExecuteNonQueryAsync();
        }
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "005_FenvanexFrameworkNetDataPostgreS", "sql", "schema.sql"))) dir = dir.Parent;
        await using (var conn = new NpgsqlConnection(ConnectionString))
        {
            await conn.OpenAsync();
            // The whole script is sent as a single command text, so all of its statements run in
            // one round trip.
            await new NpgsqlCommand(File.ReadAllText(Path.Combine(dir.FullName, "005_FenvanexFrameworkNetDataPostgreS", "sql", "schema.sql")), conn).ExecuteNonQueryAsync();
        }
        // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so the
        // host can bind the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        // The command-line values override the host's configuration: the listen address, the ERP
        // connection string to the new database, and the lockout threshold.
        _app = ExampleServer.Build([$"--urls={BaseAddress}", $"--ConnectionStrings:ERP={ConnectionString}", $"--AppSettings:MaxFailedLoginAttempts={MaxFailedLoginAttempts}"]);
        await _app.StartAsync();
    }

    public async Task DisposeAsync()
    {
        // The order matters here. The host stops first, and pooled connections are then cleared so
        // none keeps the database open. DROP ... WITH (FORCE) ends any sessions that remain.
        await _app.StopAsync();
        await _app.DisposeAsync();
        NpgsqlConnection.ClearAllPools();
        await using var admin = new NpgsqlConnection(Admin);
        await admin.OpenAsync();
        await new NpgsqlCommand($"DROP DATABASE IF EXISTS {_db} WITH (FORCE)", admin).ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Le repository de l'hôte, comme les contrôleurs le reçoivent.
    /// </summary>
    public async Task<T> WithRepositoryAsync<T>(Func<IDbAppRepositoryBase<AuthenticatedUser>, Task<T>> action)
    {
        // The repository is resolved from a new scope, as for a controller request. The scope is
        // disposed only after the action's task completes.
        using var scope = _app.Services.CreateScope();
        return await action(scope.ServiceProvider.GetRequiredService<IDbAppRepositoryBase<AuthenticatedUser>>());
    }

    /// <summary>
    /// Premier utilisateur : fiche (User_Edit), mot de passe provisoire (ForcePasswordResetAsync), puis définitif (UpdatePasswordForUserAsync).
    /// </summary>
    public Task<int> CreateUserAsync(string userName, string password) => WithRepositoryAsync(async repo =>
    {
        // User_Edit returns a nullable id, and .Value throws if no id came back. The temporary
        // password is then replaced by the final one, and each step must return true.
        int id = (await repo.User_Edit(new AppUserToEdit { UserName = userName, FirstName = "Prénom", LastName = "Nom", Email = userName + "@example.org", IsActive = true })).Value;
        Assert.True(await repo.ForcePasswordResetAsync(id, "provisoire"));
        Assert.True(await repo.UpdatePasswordForUserAsync(id, "provisoire", password));
        return id;
    });

    public async Task<T> ScalarAsync<T>(string sql, int userId)
    {
        await using var conn = new NpgsqlConnection(ConnectionString);
        await conn.OpenAsync();
        var cmd = new NpgsqlCommand(sql, conn);
        cmd.Parameters.AddWithValue("id", userId);
        var value = await cmd.ExecuteScalarAsync();
        // A NULL column gives default(T): 0 for int, null for string or DateTime?. Any other value
        // is cast directly, so T must match the column's CLR type.
        return value is DBNull ? default : (T)value;
    }
}

/// <summary>
/// Le client de sécurité de 008 tel que le poste client le dérive, vers l'hôte d'exemple.
/// </summary>
public class TestSecurityService(IHttpClientFactory factory, AccountStoreBase<AuthenticatedUser> store)
    : SecurityService<AuthenticatedUser>(factory, store, new NLogAdapter("tests"));
public class TestAccountStore : AccountStoreBase<AuthenticatedUser> { }
public class TestHttpClientFactory(Uri baseAddress) : IHttpClientFactory
{
    /// <summary>
    /// Each call returns a new client with the fixture's base address; the name is ignored.
    /// </summary>
    public HttpClient CreateClient(string name) => new() { BaseAddress = baseAddress };
}

public class ServerTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    private readonly TestAccountStore _store = new();
    /// <summary>
    /// Every client built here writes its login state into the same _store, which the assertions
    /// then read.
    /// </summary>
    private TestSecurityService NewClient() => new(new TestHttpClientFactory(server.BaseAddress), _store);

    [Fact]
    public async Task UserCreatedThroughRepository_IsStoredEncrypted_AndFoundByUserName()
    {
        int id = await server.CreateUserAsync("alice", "Secret-1");

        // The raw columns differ from the plaintext, yet Users_Search on "alice" still finds the
        // row and returns the readable values.
        Assert.NotEqual("alice", await server.ScalarAsync<string>("SELECT user_name FROM app_user WHERE id=@id", id));
        Assert.NotEqual("alice@example.org", await server.ScalarAsync<string>("SELECT email FROM app_user WHERE id=@id", id));
        var found = await server.WithRepositoryAsync(repo => repo.Users_Search(new UserSearchRequest { SearchTerm = "alice" }));
        var user = Assert.Single(found.Items);
        Assert.Equal((id, "alice", "alice@example.org"), (user.Id, user.UserName, user.Email));
    }

    [Fact]
    public async Task Login_WithRightPassword_ReturnsTokenThatOpensAuthorizedRoutes()
    {
        int id = await server.CreateUserAsync("bob", "Secret-2");

        var result = await NewClient().AuthenticateAsync("bob", "Secret-2");
        Assert.True(result.IsSuccess, result.ErrorMessage);
        Assert.Equal((AuthenticationStatus.Success, id, "bob"), (result.Data.Status, _store.CurrentUser.Id, _store.CurrentUser.UserName));
        Assert.False(string.IsNullOrEmpty(_store.RefreshToken));

        using var http = new HttpClient { BaseAddress = server.BaseAddress };
        var request = new HttpRequestMessage(HttpMethod.Post, "company/companiessearch") { Content = JsonContent.Create(new CompanySearchRequest()) };
        // The access token stored by AuthenticateAsync is sent as a bearer header. A 200 response
        // shows that it opens a protected route.
        request.Headers.Authorization = new("Bearer", _store.AccessToken);
        Assert.Equal(HttpStatusCode.OK, (await http.SendAsync(request)).StatusCode);
    }

    [Theory]
    [InlineData("carol", "carol", "mauvais", 1)]
    [InlineData("frank", "inconnu", "Secret-3", null)]
    public async Task Login_WithWrongPasswordOrUnknownUser_IsRefused_AndCountsTheFailure(string created, string userName, string password, int? failedAttempts)
    {
        // In the unknown-user case, the row read is frank's. Its counter must stay 0, because the
        // failed login used another name.
        int id = await server.CreateUserAsync(created, "Secret-3");

        var result = await NewClient().AuthenticateAsync(userName, password);
        Assert.Equal((int)HttpStatusCode.Unauthorized, result.StatusCode);
        Assert.False(_store.IsLoggedIn);
        Assert.Equal(failedAttempts ?? 0, await server.ScalarAsync<int>("SELECT login_failed_attempts FROM app_user WHERE id=@id", id));
    }

    [Fact]
    public async Task Login_AfterTheConfiguredFailedAttempts_LocksTheUserOut()
    {
        int id = await server.CreateUserAsync("dave", "Secret-4");
        var client = NewClient();

        // After exactly MaxFailedLoginAttempts failures, locked_out_ts must be set. Even the right
        // password is then refused, with a message containing "bloqué".
        for (int i = 0; i < ServerFixture.MaxFailedLoginAttempts; i++)
            Assert.Equal((int)HttpStatusCode.Unauthorized, (await client.AuthenticateAsync("dave", "mauvais")).StatusCode);

        Assert.NotNull(await server.ScalarAsync<DateTime?>("SELECT locked_out_ts FROM app_user WHERE id=@id", id));
        var locked = await client.AuthenticateAsync("dave", "Secret-4");
        Assert.Equal((int)HttpStatusCode.Unauthorized, locked.StatusCode);
        Assert.Contains("bloqué", locked.ErrorMessage);
    }

    [Fact]
    public async Task CompanyRib_EditAndDeleteInARolledBackTransaction_LeaveTheRibsAsTheyWere() => await server.WithRepositoryAsync(async repo =>
    {
        int companyId = (await repo.Company_Edit(new AppCompanyToEdit { CompanyName = "Transaction" })).Value;
        int ribId = (await repo.CompanyRIB_Edit(new AppCompanyRIBToEdit { AppCompanyId = companyId, Name = "Principal" })).Value;

        // Both edits receive the same transaction, so the rollback undoes the new RIB and the
        // deletion together. The reads after it run outside any transaction.
        var transaction = await repo.BeginTransactionAsync();
        int addedId = (await repo.CompanyRIB_Edit(new AppCompanyRIBToEdit { AppCompanyId = companyId, Name = "Annulé" }, transaction)).Value;
        Assert.Equal(DeleteResult.Deleted, await repo.CompanyRIB_Delete(ribId, transaction));
        await repo.RollbackTransactionAsync(transaction);

        Assert.NotNull(await repo.CompanyRIB_GetForEdit(ribId));
        Assert.Null(await repo.CompanyRIB_GetForEdit(addedId));
        // The value is only there because WithRepositoryAsync needs a result type.
        return 0;
    });

    [Fact]
    public async Task RefreshToken_ReplacesTheOldOne_AndRevokeEndsTheSession()
    {
        await server.CreateUserAsync("erin", "Secret-5");
        var client = NewClient();
        Assert.True((await client.AuthenticateAsync("erin", "Secret-5")).IsSuccess);
        string first = _store.RefreshToken;

        Assert.True(await client.RefreshTokenAsync());
        string second = _store.RefreshToken;
        Assert.NotEqual(first, second);
        // Putting the replaced token back must make the refresh fail, which shows that each
        // refresh invalidates the previous token.
        _store.RefreshToken = first;
        Assert.False(await client.RefreshTokenAsync());

        // PUT sans corps : le serveur révoque le jeton du cookie posé au rafraîchissement.
        await client.LogoutAsync();
        Assert.False(_store.IsLoggedIn);
        // After logout, even the latest token is refused.
        _store.RefreshToken = second;
        Assert.False(await client.RefreshTokenAsync());

        // After TokenUpdateAsync, the caller's object must still hold the token text it was given.
        var token = new RefreshToken { Id = 0, Token = "jeton-clair" };
        await server.WithRepositoryAsync(async repo => { await repo.TokenUpdateAsync(token, null); return 0; });
        Assert.Equal("jeton-clair", token.Token);
    }
}
