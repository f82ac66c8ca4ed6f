/*
 * Drives ERPService through the same registrations as the desktop client, with a fake primary
 * handler in place of the server. The fake records every request and answers from a function that
 * each test sets. A module initializer turns on strict Mapster mapping before any test runs. Each
 * test then builds its own provider, so the recorder and the warning log it checks start empty.
 * The tests cover searching, loading and saving records in several domains, a refused call, an
 * unreachable server and a file download.
 */
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Mapping;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.ErpService;

/// <summary>
/// The module initializer runs when the module loads, before any test code. Because it changes the
/// global settings, it affects every later use of those settings in this module, not only the tests
/// below.
/// </summary>
internal static class DesktopMapping
{
    /// <summary>Comme App.xaml.cs de 006, avant tout mapping : chaque membre de destination doit avoir une source.</summary>
    [ModuleInitializer]
    internal static void Strict() => TypeAdapterConfig.GlobalSettings.RequireDestinationMemberSource = true;
}

/// <summary>
/// ERPService joint comme dans l'application (client nommé "FenvanexAPI", AuthenticatingHandler, mapping strict),
/// le serveur ERP étant remplacé par un HttpMessageHandler qui note chaque requête et répond.
/// </summary>
public class ErpServiceTests
{
    /// <summary>
    /// Records the verb, the path with its query and the body text of each request, then returns
    /// whatever Answer builds for it; by default that is an empty 200.
    /// </summary>
    private sealed class FakeServer : HttpMessageHandler
    {
        public readonly List<(string Verb, string Route, string Body)> Sent = [];
        public Func<HttpRequestMessage, HttpResponseMessage> Answer = _ => new(HttpStatusCode.OK);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The leading slash is trimmed so that recorded routes compare directly with the route
            // strings listed in Domains.
            Sent.Add((request.Method.Method, request.RequestUri!.PathAndQuery.TrimStart('/'),
                request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
            return Answer(request);
        }
    }

    /// <summary>
    /// Keeps only warnings, each prefixed with WARN, because warning text is the only thing the
    /// tests check in the log.
    /// </summary>
    private sealed class ListLogger : IAppLogger<ERPService>
    {
        public readonly List<string> Lines = [];
        public void Debug(string message) { }
        public void Info(string message) { }
        public void Warn(string message) => Lines.Add("WARN " + message);
        public void Error(Exception ex = null, string message = null) { }
        public void Fatal(Exception ex = null, string message = null) { }
    }

    private static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK)
        => new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    /// <summary>
    /// The account store resolves to one instance under both of its types. The primary handler
    /// factory returns the same FakeServer every time, so the recorder sees every call made through
    /// this provider.
    /// </summary>
    private static (IERPService Service, FakeServer Server, ListLogger Log) Build()
    {
        TypeAdapterConfig.GlobalSettings.Scan(typeof(ERPMappingProfile).Assembly);
        var server = new FakeServer();
        var log = new ListLogger();
        var services = new ServiceCollection();
        services.AddSingleton<IAppLogger<ERPService>>(log);
        services.AddSingleton<ERPAccountStore>();
        services.AddSingleton<AccountStoreBase<BAuthenticatedUser>>(sp => sp.GetRequiredService<ERPAccountStore>());
        services.AddTransient<AuthenticatingHandler<BAuthenticatedUser>>();
        services.AddHttpClient("FenvanexAPI", c => c.BaseAddress = new Uri("http://127.0.0.1:5999/"))
            .AddHttpMessageHandler<AuthenticatingHandler<BAuthenticatedUser>>()
            .ConfigurePrimaryHttpMessageHandler(() => server);
        services.AddMapster();
        services.AddSingleton<IERPService, ERPService>();
        var provider = services.BuildServiceProvider();
        return (provider.GetRequiredService<IERPService>(), server, log);
    }

    /// <summary>Un domaine : sa recherche, sa fiche à éditer (mappée en B*), son enregistrement.</summary>
    public record Domain(string Search, Func<IERPService, Task<object>> SearchCall, string GetForEdit, Func<IERPService, Task<object>> GetCall,
        string Edit, Func<IERPService, object, Task<ApiResult<int?>>> EditCall, string Field, string Value);

    /// <summary>
    /// Each entry pairs the expected search, load and save routes with the service calls that
    /// should hit them. It also names one field and value that the load returns and the save must
    /// send back. The id 7 appears in the load route, in the fake answers and in the assertions.
    /// </summary>
    public static TheoryData<Domain> Domains => new()
    {
        new("clientcontroller/clients/search", async s => (await s.Clients_SearchAsync(new() { CompanyId = 1 }, default)).Data,
            "clientcontroller/client/getforedit?clientId=7", async s => (await s.Client_GetForEditAsync(7)).Data,
            "clientcontroller/client/edit", (s, b) => s.Client_EditAsync((BClientToEdit)b), "Nom", "Mairie de Lyon"),
        new("sitecontroller/sites/search", async s => (await s.Sites_SearchAsync(new() { CompanyId = 1 }, default)).Data,
            "sitecontroller/site/getforedit?siteId=7", async s => (await s.Site_GetForEditAsync(7)).Data,
            "sitecontroller/site/edit", (s, b) => s.Site_EditAsync((BSiteToEdit)b), "Nom_Site", "Eglise Saint-Jean"),
        new("articlecontroller/articlesearch", async s => (await s.Article_SearchAsync(new() { CompanyId = 1 })).Data,
            "articlecontroller/articlegetforedit?articleId=7", async s => (await s.Article_GetForEditAsync(7)).Data,
            "articlecontroller/articleedit", (s, b) => s.Article_EditAsync((BArticleToEdit)b), "Caption", "Battant 40 kg"),
        new("deviscontroller/devissearch", async s => (await s.Devis_SearchAsync(new() { CompanyId = 1 }, default)).Data,
            "deviscontroller/devisgetforedit?devisId=7", async s => (await s.Devis_GetForEditAsync(7)).Data,
            "deviscontroller/devisedit", (s, b) => s.Devis_EditAsync((BDevisToEdit)b), "NumeroDevis", "DV-2026-0042"),
        new("facturecontroller/facturesearch", async s => (await s.Facture_SearchAsync(new() { CompanyId = 1 }, default)).Data,
            "facturecontroller/facturegetforedit?factureId=7", async s => (await s.Facture_GetForEditAsync(7)).Data,
            "facturecontroller/factureedit", (s, b) => s.Facture_EditAsync((BFactureToEdit)b), "NumeroDocument", "FA-2026-0108"),
        new("interventioncontroller/interventions/search", async s => (await s.Interventions_Search(new() { CompanyId = 1 }, default)).Data,
            "interventioncontroller/intervention/getforedit?interventionId=7", async s => (await s.Intervention_GetForEditAsync(7)).Data,
            "interventioncontroller/intervention/edit", (s, b) => s.Intervention_EditAsync((BInterventionToEdit)b), "Observations", "Moteur remplace"),
    };

    [Theory]
    [MemberData(nameof(Domains))]
    public async Task Search_then_edit_one_record(Domain d)
    {
        var (service, server, _) = Build();
        // GET calls receive a record with id 7 and the domain's field. POSTs whose path ends in
        // search receive a one-item page. Every other POST receives 7 as the saved id.
        server.Answer = r => r.Method == HttpMethod.Get ? Json($$"""{"id":7,"{{d.Field}}":"{{d.Value}}"}""")
            : r.RequestUri!.AbsolutePath.EndsWith("search") ? Json("""{"items":[{"id":7}],"totalItemsCount":1}""") : Json("7");

        // found is dynamic because each domain returns a different response type; only Items[0].Id
        // is read from it.
        dynamic found = await d.SearchCall(service);
        var item = await d.GetCall(service);
        // The loaded B model is passed unchanged to the save, so the last request body shows that
        // the field came in through the load and went out again through the save.
        var saved = await d.EditCall(service, item);

        Assert.Equal(7, (int?)found.Items[0].Id);
        Assert.Equal(d.Value, item.GetType().GetProperty(d.Field)!.GetValue(item));
        Assert.Equal(7, saved.Data);
        // Expects exactly three requests in this order, and expects the search body to carry the
        // company id that was set in the request.
        Assert.Equal([("POST", d.Search), ("GET", d.GetForEdit), ("POST", d.Edit)], server.Sent.Select(s => (s.Verb, s.Route)));
        Assert.Contains("\"companyId\":1", server.Sent[0].Body, StringComparison.OrdinalIgnoreCase);
        Assert.Contains($"\"{d.Field}\":\"{d.Value}\"", server.Sent[2].Body, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task Refused_call_is_logged_and_returned_to_the_caller()
    {
        var (service, server, log) = Build();
        // A 400 answer with a plain-text body. The test expects a validation error whose message
        // is that text, and a warning that names the method.
        server.Answer = _ => new(HttpStatusCode.BadRequest) { Content = new StringContent("Code client déjà utilisé") };

        var result = await service.Client_EditAsync(new BClientToEdit { Nom = "Doublon" });

        Assert.False(result.IsSuccess);
        Assert.True(result.IsValidationError);
        Assert.Equal("Code client déjà utilisé", result.ErrorMessage);
        Assert.Contains(log.Lines, l => l.StartsWith("WARN Échec métier Client_EditAsync") && l.EndsWith("Code client déjà utilisé"));
    }

    [Fact]
    public async Task Unreachable_server_gives_a_failed_result_and_empty_lists()
    {
        var (service, server, log) = Build();
        // Every request throws as a refused connection would. The test expects 503 for the single
        // results, an empty list for the list call, and a warning instead of an exception reaching
        // the caller.
        server.Answer = _ => throw new HttpRequestException("Connexion refusée");

        var result = await service.Site_GetForEditAsync(3);
        var types = await service.ClientTypes_GetAllForEdit();
        var download = await service.AppFile_DownloadByIdAsync(5);

        Assert.Equal((false, 503), (result.IsSuccess, result.StatusCode));
        Assert.Equal((false, 503), (download.IsSuccess, download.StatusCode));
        Assert.Empty(types);
        Assert.Contains(log.Lines, l => l.StartsWith("WARN Échec métier Site_GetForEditAsync"));
    }

    [Fact]
    public async Task File_download_returns_the_raw_bytes_the_server_streams()
    {
        var (service, server, _) = Build();
        // Raw bytes with no JSON content type. The result must hold exactly these bytes, and the
        // request must be a POST with the file id in a JSON body.
        server.Answer = _ => new(HttpStatusCode.OK) { Content = new ByteArrayContent([0x25, 0x50, 0x44, 0x46]) };

        var result = await service.AppFile_DownloadByIdAsync(12);

        Assert.Equal("%PDF"u8.ToArray(), result.Data);
        Assert.Equal(("POST", "filecontroller/appfiledownload"), (server.Sent[0].Verb, server.Sent[0].Route));
        Assert.Contains("\"appFileId\":12", server.Sent[0].Body);
    }
}
