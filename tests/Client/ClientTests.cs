using System.Net;
using System.Net.Http.Headers;
using DRADETO.ERP.UI.Shared.Mapping;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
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
    static ClientTests() => TypeAdapterConfig.GlobalSettings.Scan(typeof(ERPMappingProfile).Assembly);

    private IServiceProvider NewClient()
    {
        var services = new ServiceCollection();
        services.AddTransient(typeof(IAppLogger<>), typeof(AppLogger<>));
        services.AddSingleton<ERPAccountStore>();
        services.AddSingleton<AccountStoreBase<BAuthenticatedUser>>(sp => sp.GetRequiredService<ERPAccountStore>());
        var cookies = new CookieContainer();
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

        Assert.Equal((int)HttpStatusCode.Unauthorized, (await security.AuthenticateAsync("gina", "mauvais")).StatusCode);
        Assert.False(store.IsLoggedIn);

        Assert.True((await security.AuthenticateAsync("gina", "Secret-6")).IsSuccess);
        Assert.Equal((id, "Prénom Nom"), (store.CurrentUser.Id, store.CurrentUserDisplay));
        string refreshToken = store.RefreshToken;

        Assert.True(await security.RefreshTokenAsync());
        Assert.NotEqual(refreshToken, store.RefreshToken);

        await security.LogoutAsync();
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
        store.AccessToken = "jeton-expire";

        var result = await client.GetRequiredService<IERPService>().Companies_SearchAsync(new CompanySearchRequest());

        Assert.True(result.IsSuccess, result.ErrorMessage);
        Assert.NotEqual("jeton-expire", store.AccessToken);
        Assert.NotEqual(refreshToken, store.RefreshToken);
    }

    [Fact]
    public async Task ERPService_SavesACompanyAndItsReport_ThenDeletesTheReportByDocumentType()
    {
        await server.CreateUserAsync("iris", "Secret-8");
        var client = NewClient();
        Assert.True((await client.GetRequiredService<ISecurityService<BAuthenticatedUser>>().AuthenticateAsync("iris", "Secret-8")).IsSuccess);
        var erp = client.GetRequiredService<IERPService>();

        var companyId = (await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Campanaire", Siret = "12345678900011" })).Data.Value;
        var company = await erp.Company_GetForEditAsync(companyId);
        Assert.Equal(("Campanaire", "12345678900011"), (company.Data.CompanyName, company.Data.Siret));

        var report = new BAppCompanyReportToEdit { AppCompanyId = companyId, ReportType = DocumentType.Facture, IsActive = true, EmailSubject = "Facture", Report_Data = [1, 2, 3] };
        Assert.True((await erp.CompanyReport_EditAsync(report)).IsSuccess);
        var saved = await erp.CompanyReport_GetForEditAsync(companyId, DocumentType.Facture);
        Assert.Equal("Facture", saved.Data.EmailSubject);
        Assert.Equal(new byte[] { 1, 2, 3 }, saved.Data.Report_Data);

        Assert.Equal(DeleteResult.Deleted, (await erp.CompanyReport_DeleteAsync(companyId, DocumentType.Facture)).Data);
        Assert.Null((await erp.CompanyReport_GetForEditAsync(companyId, DocumentType.Facture)).Data);
    }
}

public class MappingTests
{
    [Fact]
    public void ERPMappingProfile_CompilesUnderTheDesktopStrictSettings()
    {
        // Comme App.xaml.cs de 006 : toute propriété de destination doit avoir une source.
        var config = new TypeAdapterConfig { RequireDestinationMemberSource = true };
        config.Scan(typeof(ERPMappingProfile).Assembly);
        config.Compile(false);
    }
}
