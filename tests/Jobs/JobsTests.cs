/*
 * Runs the server jobs for users, groups, companies, bank details, reports, numbering and files
 * end to end against the fixture server. The calls go through ERPService, ERPFileService and
 * ERPSecurityService, wired as the desktop client wires them. Each test logs in through a new
 * provider, so the store and tokens belong to that test; the tests then create data through that
 * login. The tests create records, read them back, edit and search them, then check delete
 * results: deactivated while still in use, deleted when free, not found for an unknown id. The
 * last test expects a call made without a login to come back as 401.
 */
using System.Net;
using DRADETO.ERP.UI.Shared.Mapping;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.UI.Core.Services;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Tests.Server;
using Xunit;
using static DRADETO.ERP.Shared.Enums;
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Tests.Jobs;

/// <summary>
/// Les travaux du framework serveur (utilisateurs, groupes, sociétés, RIB, états, numérotation, fichiers)
/// appelés par les clients de 009 (ERPService, ERPFileService) joints comme dans le poste client, vers l'hôte d'exemple.
/// </summary>
public class JobsTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Counter shared by every test of the class; Interlocked keeps the generated user names unique
    /// even if tests run at the same time.
    /// </summary>
    private static int _users;

    /// <summary>
    /// Keeps only the latest progress value, which is enough to check where an upload ends.
    /// </summary>
    private sealed class LastProgress : IProgress<double>
    {
        public double Last;
        public void Report(double value) => Last = value;
    }

    /// <summary>
    /// Each call builds a separate provider with its own singleton store and ERPService, so two
    /// logins never share a token. No primary handler is set, so the factory's default HTTP handler
    /// is used.
    /// </summary>
    private ServiceProvider Client()
    {
        TypeAdapterConfig.GlobalSettings.Scan(typeof(ERPMappingProfile).Assembly);
        var services = new ServiceCollection();
        services.AddSingleton<IAppLogger>(new NLogAdapter("tests"));
        services.AddTransient(typeof(IAppLogger<>), typeof(AppLogger<>));
        services.AddSingleton<ERPAccountStore>();
        services.AddSingleton<AccountStoreBase<BAuthenticatedUser>>(sp => sp.GetRequiredService<ERPAccountStore>());
        services.AddTransient<AuthenticatingHandler<BAuthenticatedUser>>();
        services.AddHttpClient("FenvanexAPI", c => c.BaseAddress = server.BaseAddress).AddHttpMessageHandler<AuthenticatingHandler<BAuthenticatedUser>>();
        services.AddMapster();
        services.AddTransient<ERPSecurityService>();
        services.AddTransient<ERPFileService>();
        services.AddSingleton<ERPService>();
        return services.BuildServiceProvider();
    }

    /// <summary>Un utilisateur neuf, connecté par ERPSecurityService : son ERPService porte son jeton.</summary>
    private async Task<(ERPService Erp, ServiceProvider Services, int UserId)> LoginAsync(string userName = null, string password = "Secret-1")
    {
        // With no user name, creates a new user with a numbered name and returns its id; with a
        // name, logs in an existing user and returns 0 as the id. The ERPService comes from the
        // same provider as the security service, so it uses the store that the login has just
        // filled.
        int id = 0;
        if (userName == null) id = await server.CreateUserAsync(userName = "admin" + Interlocked.Increment(ref _users), password);
        var services = Client();
        var login = await services.GetRequiredService<ERPSecurityService>().AuthenticateAsync(userName, password);
        Assert.True(login.IsSuccess, login.ErrorMessage);
        return (services.GetRequiredService<ERPService>(), services, id);
    }

    /// <summary>
    /// Route builders for calls made through the generic PostAsync and GetAsync instead of typed
    /// methods.
    /// </summary>
    private static string User(string action) => Routes.Combine(Routes.UserController, action);
    private static string Numbering(string action) => Routes.Combine(Routes.NumberingController, action);

    [Fact]
    public async Task Users_EditSearchMembershipRightsPasswordsAndDelete()
    {
        var (erp, _, adminId) = await LoginAsync();
        int companyId = (await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Cloches Dradeto" })).Data.Value;
        const AccessRights rights = AccessRights.Users_Management | AccessRights.Companies_Management;
        // The group holds both rights. Being a member of this group in this company is what later
        // gives the admin those rights.
        int groupId = (await erp.UserGroup_Edit(new BAppUserGroupToEdit { Name = "Admins", IsActive = true, RightCategories = RightCategoriesFromLong((long)rights) })).Data.Value;

        // Creates the user through the generic route, then reads it back, edits it and saves it
        // again. Getting the same id back shows the save was an update and did not add a second
        // user.
        int userId = (await erp.PostAsync<int?>(User(Routes.User_Edit), new AppUserToEdit { UserName = "zoe", FirstName = "Zoé", LastName = "Martin", Email = "zoe@example.org" })).Data.Value;
        var user = (await erp.GetAsync<AppUserToEdit>(User(Routes.User_GetForEdit), new() { ["userId"] = userId })).Data;
        Assert.Equal(("zoe", "zoe@example.org"), (user.UserName, user.Email));
        user.LastName = "Durand";
        Assert.Equal(userId, (await erp.PostAsync<int?>(User(Routes.User_Edit), user)).Data);
        var found = (await erp.PostAsync<UserSearchResponse>(User(Routes.UsersSearch), new UserSearchRequest { SearchTerm = "zoe" })).Data;
        Assert.Equal((userId, "Durand"), (Assert.Single(found.Items).Id, found.Items[0].LastName));

        // L'appartenance au groupe dans la société donne ses droits et la société à l'utilisateur courant.
        foreach (int member in new[] { adminId, userId })
            Assert.True((await erp.PostAsync<bool?>(User(Routes.User_AddMembership), new Dictionary<string, object> { ["companyId"] = companyId, ["userGroupId"] = groupId, ["userId"] = member })).Data);
        // While the admin is a member, the rights read for the admin in the company equal the
        // group's combined rights; they drop to 0 once the membership is removed.
        Assert.Equal((long)rights, await erp.Security_GetUserRightsAsync(adminId, companyId));
        // The company search for the current user returns only the company the admin has just
        // joined.
        var companies = (await erp.PostAsync<CompanySearchResponse>(User(Routes.CurrentUser_CompaniesSearch), new UserSearchRequest())).Data;
        Assert.Equal(companyId, Assert.Single(companies.Items).Id);
        Assert.True((await erp.PostAsync<bool?>(User(Routes.User_RemoveMembership), new Dictionary<string, object> { ["companyId"] = companyId, ["userGroupId"] = groupId, ["userId"] = adminId })).Data);
        Assert.Equal(0, await erp.Security_GetUserRightsAsync(adminId, companyId));

        // Mot de passe provisoire posé par l'administrateur, puis changé par l'utilisateur lui-même.
        Assert.True(await erp.ResetPasswordForUser(userId, "Provisoire-1", default));
        // Logs in as the new user through a separate provider. A wrong old password is refused,
        // the right one changes the password, and the final login shows that the new password
        // works.
        var (zoe, _, _) = await LoginAsync("zoe", "Provisoire-1");
        Assert.False(await zoe.CurrentUser_UpdatePasswordAsync("mauvais", "Definitif-1", default));
        Assert.True(await zoe.CurrentUser_UpdatePasswordAsync("Provisoire-1", "Definitif-1", default));
        await LoginAsync("zoe", "Definitif-1");

        // Encore membre d'un groupe : l'utilisateur est désactivé, pas supprimé ; un id inconnu n'est pas trouvé.
        Assert.Equal(DeleteResult.Deactivated, (await erp.User_Delete(userId)).Data);
        Assert.Equal(DeleteResult.NotFound, (await erp.User_Delete(999999)).Data);
        // A freshly created user with no membership is the case where the user is actually
        // deleted.
        Assert.Equal(DeleteResult.Deleted, (await erp.User_Delete(await server.CreateUserAsync("yann", "Secret-1"))).Data);
    }

    [Fact]
    public async Task UserGroups_EditSearchAndDelete()
    {
        var (erp, _, adminId) = await LoginAsync();
        // Rights travel as categories in the edit model; converting the long to categories and
        // back must give the same value.
        var group = new BAppUserGroupToEdit { Name = "Techniciens", Description = "Terrain", IsActive = true, RightCategories = RightCategoriesFromLong((long)AccessRights.Sites_Read) };
        int groupId = (await erp.UserGroup_Edit(group)).Data.Value;
        var edited = (await erp.UserGroup_GetForEdit(groupId)).Data;
        Assert.Equal(("Techniciens", (long?)AccessRights.Sites_Read), (edited.Name, RightCategoriesToLong(edited.RightCategories)));
        edited.Description = "Techniciens de terrain";
        Assert.Equal(groupId, (await erp.UserGroup_Edit(edited)).Data);
        var found = (await erp.UserGroups_Search(new UserGroupSearchRequest { SearchTerm = "Techniciens" }, default)).Data;
        Assert.Equal("Techniciens de terrain", Assert.Single(found.Items).Description);

        int companyId = (await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Paratonnerres" })).Data.Value;
        await erp.PostAsync<bool?>(User(Routes.User_AddMembership), new Dictionary<string, object> { ["companyId"] = companyId, ["userGroupId"] = groupId, ["userId"] = adminId });
        // The group is only deactivated because the admin was made a member of it just above; an
        // empty new group is actually deleted.
        Assert.Equal(DeleteResult.Deactivated, (await erp.UserGroup_Delete(groupId)).Data);
        Assert.Equal(DeleteResult.NotFound, (await erp.UserGroup_Delete(999999)).Data);
        Assert.Equal(DeleteResult.Deleted, (await erp.UserGroup_Delete((await erp.UserGroup_Edit(new BAppUserGroupToEdit { Name = "Vide", IsActive = true })).Data.Value)).Data);
    }

    [Fact]
    public async Task Companies_WithTheirRibsAndReports()
    {
        var (erp, _, _) = await LoginAsync();
        int companyId = (await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Bodet", Ville = "Trémentines", CapitalSocial = 1000m })).Data.Value;
        var company = (await erp.Company_GetForEditAsync(companyId)).Data;
        Assert.Equal(("Bodet", "Trémentines", 1000m), (company.CompanyName, company.Ville, company.CapitalSocial));
        company.Ville = "Cholet";
        Assert.Equal(companyId, (await erp.Company_EditAsync(company)).Data);
        Assert.Equal("Cholet", Assert.Single((await erp.Companies_SearchAsync(new CompanySearchRequest { SearchTerm = "Bodet" })).Data.Items).Ville);

        int ribId = (await erp.Rib_EditAsync(new BAppCompanyRIBToEdit { AppCompanyId = companyId, Name = "Principal", IBAN = "FR7630001007941234567890185" })).Data.Value;
        var rib = (await erp.Rib_GetForEditAsync(ribId)).Data;
        rib.BicSwift = "BDFEFRPP";
        Assert.Equal(ribId, (await erp.Rib_EditAsync(rib)).Data);
        // The search items are mapped to list models before the edited field is read from the
        // single bank detail.
        Assert.Equal("BDFEFRPP", Assert.Single(erp.TryMapRibsList((await erp.Rib_SearchAsync(companyId)).Data.Items)).BicSwift);

        // A report is keyed by its company and document type, and its edit returns a flag instead
        // of an id, so the report is read back and deleted by that pair.
        var report = new BAppCompanyReportToEdit { AppCompanyId = companyId, ReportType = DocumentType.Facture, IsActive = true, EmailSubject = "Votre facture", Report_Data = [1, 2, 3] };
        Assert.True((await erp.CompanyReport_EditAsync(report)).Data);
        Assert.Equal(new byte[] { 1, 2, 3 }, (await erp.CompanyReport_GetForEditAsync(companyId, DocumentType.Facture)).Data.Report_Data);
        Assert.Equal("Votre facture", Assert.Single((await erp.CompanyReports_SearchAsync(new CompanyReportSearchRequest { CompanyId = companyId })).Data).EmailSubject);

        // Une société qui a encore des RIB n'est pas supprimée ; RIB et état le sont, un id inconnu n'est pas trouvé.
        Assert.Equal(DeleteResult.Deactivated, (await erp.Company_DeleteAsync(companyId)).Data);
        Assert.Equal(DeleteResult.Deleted, (await erp.Rib_DeleteAsync(ribId)).Data);
        // The second delete of the same bank detail finds nothing.
        Assert.Equal(DeleteResult.NotFound, (await erp.Rib_DeleteAsync(ribId)).Data);
        Assert.Equal(DeleteResult.Deleted, (await erp.CompanyReport_DeleteAsync(companyId, DocumentType.Facture)).Data);
        Assert.Equal(DeleteResult.NotFound, (await erp.Company_DeleteAsync(999999)).Data);
    }

    /// <summary>
    /// Each row gives a reset mode, a first and a second document date, and the counter expected
    /// for the second date. Never keeps counting across a year end, giving 2. Year and Month
    /// restart on a new year or a new month, giving 1. With the fiscal year starting in month 9,
    /// the counter restarts between the last day of month 8 and the first day of month 9, giving 1.
    /// It does not restart between the first day of month 9 and the last day of month 8 one year
    /// later, which lie in the same fiscal year and give 2.
    /// </summary>
    [Theory]
    [InlineData(CounterInitialisationMode.Never, "2025-12-31", "2026-01-01", 2)]
    [InlineData(CounterInitialisationMode.Year, "2025-12-31", "2026-01-01", 1)]
    [InlineData(CounterInitialisationMode.Month, "2025-03-31", "2025-04-01", 1)]
    [InlineData(CounterInitialisationMode.FiscalYearStart, "2025-08-31", "2025-09-01", 1)]
    [InlineData(CounterInitialisationMode.FiscalYearStart, "2025-09-01", "2026-08-31", 2)]
    public async Task Numbering_NextNumberMovesAndResetsByMode(CounterInitialisationMode mode, string first, string second, int expected)
    {
        var (erp, _, _) = await LoginAsync();
        int companyId = (await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Numérotation " + mode })).Data.Value;
        int id = (await erp.Numbering_Edit(new BAppNumberingToEdit { AppCompanyId = companyId, Title = "Factures", DocumentType = DocumentType.Facture, CounterInitialisationMode = mode, NumberFormat = "FA{0:0000}", FiscalYearStartMonth = 9, IsActive = true })).Data.Value;
        var numbering = (await erp.Numbering_GetForEdit(id)).Data;
        Assert.Equal((mode, "FA{0:0000}"), (numbering.CounterInitialisationMode, numbering.NumberFormat));
        Assert.Equal(id, (await erp.Numbering_Edit(numbering)).Data);
        Assert.Equal(id, Assert.Single((await erp.Numbering_Search(new NumberingSearchRequest { CompanyId = companyId }, default)).Data.Items).Id);

        // Asks for the next invoice number for a date. The preview is expected to show the next
        // value without using it up, which is why the preview and the real call for the second
        // date expect the same value.
        async Task<int?> Next(string date, bool preview = false) => (await erp.PostAsync<NumberingGetDocumentNumberResponse>(Numbering(Routes.Numbering_GetDocumentNumber),
            new NumberingGetDocumentNumberRequest { CompanyId = companyId, DocumentType = (short)DocumentType.Facture, DocumentDate = DateTime.Parse(date), Previsualise = preview })).Data.CounterValue;
        Assert.Equal(1, await Next(first));
        Assert.Equal(expected, await Next(second, preview: true));
        Assert.Equal(expected, await Next(second));

        // After the counter is set to 41, the next number is 42, so the value set counts as
        // already used.
        var set = await erp.PostAsync<NumberingSetCounterResponse>(Numbering(Routes.Numbering_SetCounter),
            new NumberingSetCounterRequest { CompanyId = companyId, DocumentType = (short)DocumentType.Facture, DocumentDate = DateTime.Parse(second), CounterValueToSet = 41 });
        Assert.Equal(41, set.Data.CounterValue);
        Assert.Equal(42, await Next(second));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Files_UploadSaveAndDownloadTheSameBytes(bool cyphered)
    {
        var (_, services, _) = await LoginAsync();
        var files = services.GetRequiredService<ERPFileService>();
        var bytes = new byte[200_000];
        // Seeded, so every run uploads the same content.
        new Random(7).NextBytes(bytes);
        string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf"), target = source + ".back";
        await File.WriteAllBytesAsync(source, bytes);
        var progress = new LastProgress();

        // The upload returns a temporary GUID and a hash that must equal the file's MD5. Saving
        // with them gives the stored file id that the download uses. The test runs with and
        // without encryption, and in both cases the downloaded bytes must equal the originals.
        var upload = await files.UploadAsync(source, progress, cyphered);
        Assert.True(upload.IsSuccess, upload.ErrorMessage);
        Assert.Equal(await Hasher.GetMd5HashFromPathAsync(source), upload.Data.FileHash);
        var saved = await files.AppFile_SaveAsync(new AppFile_SaveRequest { TempFileGUID = upload.Data.FileGUID, FileHash = upload.Data.FileHash, OriginalFileName = Path.GetFileName(source) });
        Assert.True(saved.IsSuccess, saved.ErrorMessage);
        await files.DownloadAsync(saved.Data.Value, cyphered, target, null);

        Assert.Equal(bytes, await File.ReadAllBytesAsync(target));
        // The last progress report is expected to be exactly 100.
        Assert.Equal(100, progress.Last);
        File.Delete(source);
        File.Delete(target);
    }

    [Fact]
    public async Task EditWithoutLogin_IsRefused()
    {
        // A provider with no login, so there is no token to send. The server is expected to answer
        // 401, and the service is expected to pass that status through in its result.
        var erp = Client().GetRequiredService<ERPService>();
        var result = await erp.Company_EditAsync(new BAppCompanyToEdit { CompanyName = "Intrus" });
        Assert.Equal((int)HttpStatusCode.Unauthorized, result.StatusCode);
    }
}
