/*
 * Looks up companies through an HTTP search endpoint, turning a free-text term into a q parameter
 * and returning the parsed results. SearchAsync first normalises the term: a 9- or 14-digit number
 * is sent without spaces, a French VAT number is cut down to its 9-digit SIREN, and anything else
 * goes through RemoveDiacritics. HTTP errors and other exceptions are logged and become an empty
 * list, while cancellation still propagates. GetBySiretAsync is a one-result wrapper over the same
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Config;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Microsoft.Extensions.Options;

namespace Fenvanex.Framework.Net.Core.Services.PAPIs
{
    public class PAPICompanyService : IPAPICompanyService
    {
        private readonly HttpClient _httpClient;
        private readonly PAPIProviderOptions _options;
        private readonly IAppLogger _logger;

        public PAPICompanyService(HttpClient httpClient, IOptions<PAPIProviderOptions> options, IAppLogger logger)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _options = options?.Value ?? throw new ArgumentNullException(nameof(options));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // The HttpClient may be shared; the configured User-Agent is added only when none is
            // set, so an existing one is kept.
            if (!_httpClient.DefaultRequestHeaders.UserAgent.Any())
            {
                _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", _options.UserAgent);
            }
        }

        public async Task<List<PAPICompanyResult>> SearchAsync(string term, int perPage = 10, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(term))
                return new List<PAPICompanyResult>();

            // For example 50 becomes 25 and 0 becomes 1.
            perPage = Math.Clamp(perPage, 1, 25);

            // Transformation de l'espace : on trim
            string cleanTerm = term.Trim();
            
            // Nettoyage spécifique si c'est probablement un SIRET, SIREN ou un numéro de TVA français
            string numericOnly = Regex.Replace(cleanTerm, @"\s+", "");
            string queryValue = cleanTerm;

            // Si c'est numérique pur de 9 chiffres (SIREN) ou 14 (SIRET), on envoie le nombre nettoyé (sans espaces)
            if (Regex.IsMatch(numericOnly, @"^\d{9}$") || Regex.IsMatch(numericOnly, @"^\d{14}$"))
            {
                // Only whitespace has been removed, so "123 456 789" is sent as "123456789".
                queryValue = numericOnly;
            }
            // Cas de numéro TVA FR (ex: FR 12 345 678 901)
            else if (numericOnly.Length == 13 && numericOnly.StartsWith("FR", StringComparison.OrdinalIgnoreCase))
            {
                // "FR 12 345 678 901" collapses to 13 characters; dropping "FR" leaves
                // "12345678901", and dropping the two-digit key next leaves the SIREN "345678901".
                string tvaDigits = numericOnly.Substring(2);
                if (tvaDigits.All(char.IsDigit))
                {
                    queryValue = tvaDigits.Substring(2); // SIREN
                }
                else
                {
                    // A 13-character FR term with a non-digit after the prefix is treated as
                    // ordinary text.
                    queryValue = cleanTerm.RemoveDiacritics();
                }
            }
            else
            {
                // Pour les autres termes (ex: "Boulangerie èêé"), on nettoie les accents mais on préserve les espaces internes pour le 'q='
                queryValue = cleanTerm.RemoveDiacritics();
            }

            try
            {
                // The term is URL-escaped; per_page carries the clamped count.
                string url = $"{_options.RechercheEntreprises_BaseUrl}?q={Uri.EscapeDataString(queryValue)}&per_page={perPage}";
                using var response = await _httpClient.GetAsync(url, cancellationToken);

                // A 404 counts as no match rather than an error, so it is not logged.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return new List<PAPICompanyResult>();
                }

                if (!response.IsSuccessStatusCode)
                {
                    _logger.Warn($"L'API de recherche d'entreprises a retourné un code {response.StatusCode} pour le terme '{term}'");
                    return new List<PAPICompanyResult>();
                }

                var searchResponse = await response.Content.ReadFromJsonAsync<PAPICompanySearchResponse>(cancellationToken: cancellationToken);
                // A null body yields an empty list, so callers never receive null.
                return searchResponse?.Results ?? new List<PAPICompanyResult>();
            }
            catch (OperationCanceledException)
            {
                // HttpClient reports a timeout as TaskCanceledException, which derives from
                // OperationCanceledException, so timeouts also reach the caller instead of
                // returning an empty list.
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors de la recherche d'entreprise pour le terme : " + term);
                return new List<PAPICompanyResult>();
            }
        }

        public async Task<PAPICompanyResult?> GetBySiretAsync(string siret, CancellationToken cancellationToken = default)
        {
            // Any term is accepted and normalised as in a search; a 14-digit SIRET typed with
            // spaces is sent compacted, and no match yields null.
            var results = await SearchAsync(siret, perPage: 1, cancellationToken: cancellationToken);
            return results.FirstOrDefault();
        }
    }
}
