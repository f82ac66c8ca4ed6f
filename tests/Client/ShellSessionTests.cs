/*
 * Checks session opening against the fixture server. After login, loading companies fills the
 * user's company list, makes the first company current and sets the user's rights to those of the
 * group the user belongs to in that company. Switching company then replaces those rights with the
 * rights held in the new company.
 */
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Services;
using Tests.Server;
using Xunit;
using static DRADETO.ERP.Shared.Enums;

namespace Tests.Client;

/// <summary>
/// L'ouverture de session de la coquille (006 MainViewModel) vers l'hôte d'exemple : sociétés de
/// l'utilisateur, société courante et droits de l'utilisateur dans celle-ci.
/// </summary>
public class ShellSessionTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Each client gets a new authenticating handler built over the shared store and this factory,
    /// ending on a plain HTTP handler, so every client reads and updates one store.
    /// </summary>
    private sealed class Factory(Uri baseAddress, ERPAccountStore store) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name)
            => new(new AuthenticatingHandler<BAuthenticatedUser>(store, this) { InnerHandler = new HttpClientHandler() }) { BaseAddress = baseAddress };
    }

    [Fact]
    public async Task AfterLogin_TheFirstCompanyIsCurrent_AndEachCompanyComesWithTheUsersRightsInIt()
    {
        int userId = await server.CreateUserAsync("ines", "Secret-9");
        var rights = new Dictionary<int, AccessRights>();
        // Creates two companies, each with its own group that holds a single right. The dictionary
        // records which right belongs to which company so the rights can be checked after each
        // switch.
        foreach (var right in new[] { AccessRights.Users_Management, AccessRights.Companies_Management })
            await server.WithRepositoryAsync(async repo =>
            {
                int companyId = (await repo.Company_Edit(new AppCompanyToEdit { CompanyName = right.ToString(), IsActive = true })).Value;
                int groupId = (await repo.UserGroup_Edit(new AppUserGroupToEdit { Name = right.ToString(), AccessRights = (long)right })).Value;
                rights[companyId] = right;
                return await repo.User_AddMembership(companyId, groupId, userId);
            });
        var store = new ERPAccountStore();
        var factory = new Factory(server.BaseAddress, store);
        var erp = new ERPService(factory, store, new AppLogger<ERPService>());
        Assert.True((await new ERPSecurityService(factory, store, new AppLogger<ERPSecurityService>()).AuthenticateAsync("ines", "Secret-9")).IsSuccess);

        await store.LoadCompaniesAsync(erp);
        Assert.Equal(rights.Keys.Order(), store.CurrentUser.AvailableCompanies.Select(c => c.Id.Value).Order());
        Assert.Same(store.CurrentUser.AvailableCompanies[0], store.CurrentCompany);
        // The expected rights are looked up by the current company id, so the check holds
        // whichever order the companies come back in.
        Assert.Equal((long)rights[store.CurrentCompanyId.Value], store.CurrentUser.AccessRights);

        await store.SwitchCompanyAsync(store.CurrentUser.AvailableCompanies[1], erp);
        Assert.Equal((long)rights[store.CurrentCompanyId.Value], store.CurrentUser.AccessRights);
    }
}
