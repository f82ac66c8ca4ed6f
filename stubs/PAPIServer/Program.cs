// Stand-in for the two public French government search APIs that 011's PAPIs services call:
//  - company search (recherche-entreprises.api.gouv.fr/search?q=...&per_page=...) under /entreprises/search
//  - address search (api-adresse.data.gouv.fr/search/?q=...&limit=...[&index=...]) under /adresse/search
// It answers from papi-data.json (companies in the company-search result shape, addresses as GeoJSON features),
// filtered by the query. Start: dotnet run --project stubs/PAPIServer -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PAPIServer;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds the server; the tests start it in-process (e.g. with --urls http://127.0.0.1:0).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();

        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "papi-data.json")));
        var entreprises = data["entreprises"].AsArray().Select(n => n.AsObject()).ToList();
        var adresses = data["adresses"].AsArray().Select(n => n.AsObject()).ToList();

        app.MapGet("/entreprises/search", (string q, int? per_page) =>
        {
            int perPage = per_page ?? 10;
            string term = Regex.Replace(q ?? "", @"\s+", "");
            var found = entreprises.Where(e =>
                Regex.IsMatch(term, @"^\d{9}$") ? (string)e["siren"] == term
                : Regex.IsMatch(term, @"^\d{14}$") ? (string)e["siege"]?["siret"] == term
                : ContainsAllWords(e["nom_complet"] + " " + e["nom_raison_sociale"], q)).ToList();

            return Results.Json(new JsonObject
            {
                ["results"] = new JsonArray(found.Take(perPage).Select(e => (JsonNode)e.DeepClone()).ToArray()),
                ["total_results"] = found.Count,
                ["page"] = 1,
                ["per_page"] = perPage,
                ["total_pages"] = (found.Count + perPage - 1) / perPage,
            });
        });

        app.MapGet("/adresse/search", (string q, int? limit, string index) =>
        {
            int max = limit ?? 5;
            // Seules des adresses sont tenues ici (index "address", celui par défaut).
            bool addressIndex = string.IsNullOrEmpty(index) || index.Split(',').Contains("address");
            var queryWords = Words(q);
            var found = adresses
                .Where(a => addressIndex && ContainsAllWords((string)a["properties"]["label"], q))
                // Score : part du libellé couverte par la requête, comme un rang de pertinence.
                .Select(a => (Feature: a, Score: Math.Round((double)queryWords.Length / Words((string)a["properties"]["label"]).Length, 4)))
                .OrderByDescending(x => x.Score)
                .Take(max)
                .Select(x =>
                {
                    var feature = x.Feature.DeepClone();
                    feature["properties"]["score"] = x.Score;
                    return feature;
                }).ToArray();

            return Results.Json(new JsonObject
            {
                ["type"] = "FeatureCollection",
                ["version"] = "draft",
                ["features"] = new JsonArray(found),
                ["attribution"] = "BAN",
                ["licence"] = "ETALAB-2.0",
                ["query"] = q,
                ["limit"] = max,
            });
        });

        return app;
    }

    private static bool ContainsAllWords(string text, string query)
    {
        var words = Words(text);
        return Words(query).All(w => words.Contains(w));
    }

    /// <summary>Lower-case words without accents, split on anything that is neither letter nor digit.</summary>
    private static string[] Words(string text)
    {
        var sb = new StringBuilder();
        foreach (char c in (text ?? "").Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                sb.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
        return sb.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    }
}
