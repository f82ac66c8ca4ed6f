/*
 * Runs the local PAPI server in-process once for the whole test class, shared through
 * IClassFixture. Each test builds the client services with AddPAPIClient and points their base
 * URLs at that server. The tests check company search by several kinds of identifier, geocoding,
 * the empty results on a 404 or on no match, and the result limits. A last test checks how a
 * company's head-office address is mapped into a client.
 */
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Services.PAPIs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.Papi;

/// <summary>The PAPI stand-in (stubs/PAPIServer) started in-process on a free loopback port.</summary>
public sealed class PapiServerFixture : IAsyncLifetime
{
    private WebApplication _app;
    public string Url { get; private set; }

    public async Task InitializeAsync()
    {
        // Port 0 lets the operating system choose a free port. The real address is only known
        // after StartAsync, so Url must be read after the server has started.
        _app = PAPIServer.Program.Build(["--urls", "http://127.0.0.1:0"]);
        await _app.StartAsync();
        Url = _app.Urls.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

public class PapiTests(PapiServerFixture server) : IClassFixture<PapiServerFixture>
{
    // Les services tels que le client les enregistre (AddPAPIClient), pointés sur le serveur local.
    private T Service<T>(string entreprisesPath = "/entreprises/search", string adressePath = "/adresse/search")
    {
        // Every call builds its own service provider, so a test can point each endpoint at a
        // different path.
        var services = new ServiceCollection();
        services.AddSingleton<IAppLogger>(new NLogAdapter("PAPI"));
        services.AddPAPIClient(cfg =>
        {
            // The configured values are full endpoint URLs, so passing "/nowhere" makes the server
            // answer 404.
            cfg.RechercheEntreprises_BaseUrl = server.Url + entreprisesPath;
            cfg.ApiAdresse_BaseUrl = server.Url + adressePath;
        });
        return services.BuildServiceProvider().GetRequiredService<T>();
    }

    /// <summary>
    /// A trade name, a SIRET with spaces, a bare SIREN and an intra-EU VAT number must all resolve
    /// to the same single company, SIREN 552081317.
    /// </summary>
    [Theory]
    [InlineData("boulangerie du Marche")]
    [InlineData("552 081 317 00025")]   // SIRET
    [InlineData("552081317")]           // SIREN
    [InlineData("FR 12 552081317")]     // TVA intracommunautaire
    public async Task Company_is_found_by_name_siret_siren_or_vat(string term)
    {
        var company = Assert.Single(await Service<IPAPICompanyService>().SearchAsync(term));

        Assert.Equal("552081317", company.Siren);
        Assert.Equal("55208131700025", company.Siege.Siret);
        Assert.Equal("69002", company.Siege.CodePostal);
        Assert.Equal("MARTIN", Assert.Single(company.Dirigeants).Nom);
    }

    [Theory]
    [InlineData("/nowhere", "boulangerie")]               // 404
    [InlineData("/entreprises/search", "quincaillerie")]  // aucun résultat
    public async Task Nothing_found_gives_empty_results(string entreprisesPath, string term)
    {
        // In the 404 case both endpoints point to the missing path. Otherwise the real address
        // endpoint is used with a term that matches nothing.
        string adressePath = entreprisesPath == "/nowhere" ? "/nowhere" : "/adresse/search";

        // Failures surface as an empty list or a null result, never as an exception.
        Assert.Empty(await Service<IPAPICompanyService>(entreprisesPath, adressePath).SearchAsync(term));
        Assert.Null(await Service<IPAPIGeocodingService>(entreprisesPath, adressePath).GetCoordinatesAsync(term));
    }

    [Fact]
    public async Task Address_is_geocoded_to_latitude_and_longitude()
    {
        var coordinates = await Service<IPAPIGeocodingService>().GetCoordinatesAsync("8 boulevard du Port, Amiens");

        // The coordinates come back as a (latitude, longitude) tuple.
        Assert.Equal((49.897443, 2.290084), coordinates);
    }

    [Fact]
    public async Task Limits_are_respected()
    {
        // limit caps the number of geocoding features and perPage caps the number of companies,
        // both above the number of matches available.
        var response = await Service<IPAPIGeocodingService>().GeocodeAsync("Paris", limit: 2);
        Assert.Equal(2, response.Features.Count);
        Assert.All(response.Features, f => Assert.Equal("Paris", f.Properties.City));

        Assert.Single(await Service<IPAPICompanyService>().SearchAsync("boulangerie", perPage: 1));
    }

    [Fact]
    public void Company_address_keeps_a_town_name_inside_the_street()
    {
        var client = new BClientToEdit();
        // Only the trailing "44000 NANTES" is stripped from the head-office address. The town name
        // that is part of the street name is kept.
        BClientToEdit.MapPapiToEntity(new PAPICompanyResult { NomRaisonSociale = "X", Siege = new PAPIEstablishment { Adresse = "3 RUE DE NANTES 44000 NANTES", CodePostal = "44000", LibelleCommune = "NANTES" } }, client);
        Assert.Equal("3 RUE DE NANTES", client.MainAdresse.Adresse.Adresse_Txt);
    }
}
