/*
 * Calls an address geocoding endpoint and returns its parsed feature collection, or just the first
 * feature's coordinates. GeocodeAsync clamps the limit, adds an optional index parameter and turns
 * 404s, other HTTP errors and exceptions into null, logging all but the 404; cancellation is
 * rethrown. GetCoordinatesAsync calls it with a limit of 1 and reorders the GeoJSON pair into a
 * latitude-first tuple.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Config;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Microsoft.Extensions.Options;

namespace Fenvanex.Framework.Net.Core.Services.PAPIs
{
    public class PAPIGeocodingService : IPAPIGeocodingService
    {
        private readonly HttpClient _httpClient;
        private readonly PAPIProviderOptions _options;
        private readonly IAppLogger _logger;

        public PAPIGeocodingService(HttpClient httpClient, IOptions<PAPIProviderOptions> options, IAppLogger logger)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _options = options?.Value ?? throw new ArgumentNullException(nameof(options));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // A User-Agent already on the shared client is left alone; the configured one is added
            // only when none is set.
            if (!_httpClient.DefaultRequestHeaders.UserAgent.Any())
            {
                _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", _options.UserAgent);
            }
        }

        public async Task<PAPIGeocodingResponse?> GeocodeAsync(string query, int limit = 1, string? index = null, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(query))
                return null;

            // For example 0 becomes 1 and 500 becomes 100.
            limit = Math.Clamp(limit, 1, 100);

            try
            {
                // "/?q=" is appended directly to ApiAdresse_BaseUrl; the query is URL-escaped.
                string url = $"{_options.ApiAdresse_BaseUrl}/?q={Uri.EscapeDataString(query)}&limit={limit}";
                if (!string.IsNullOrWhiteSpace(index))
                {
                    // A null, empty or whitespace index is left out of the URL.
                    url += $"&index={Uri.EscapeDataString(index)}";
                }

                using var response = await _httpClient.GetAsync(url, cancellationToken);

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                if (!response.IsSuccessStatusCode)
                {
                    _logger.Warn($"L'API de géocodage a retourné un code {response.StatusCode} pour la requête '{query}' (index: {index})");
                    return null;
                }

                return await response.Content.ReadFromJsonAsync<PAPIGeocodingResponse>(cancellationToken: cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Timeouts arrive as TaskCanceledException, a subclass, so they propagate rather
                // than returning null.
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Erreur lors du géocodage de la requête : '{query}' (index: {index})");
                return null;
            }
        }

        public async Task<(double Latitude, double Longitude)?> GetCoordinatesAsync(string query, string? index = null, CancellationToken cancellationToken = default)
        {
            var response = await GeocodeAsync(query, limit: 1, index: index, cancellationToken: cancellationToken);
            // Null when GeocodeAsync returned null or no feature came back.
            var feature = response?.Features?.FirstOrDefault();

            if (feature?.Geometry?.Coordinates != null && feature.Geometry.Coordinates.Count >= 2)
            {
                // RFC 7946 spécifie [Longitude, Latitude]
                double longitude = feature.Geometry.Coordinates[0];
                double latitude = feature.Geometry.Coordinates[1];
                // For coordinates [2.35, 48.85] the tuple is (48.85, 2.35); fewer than two numbers
                // gives null.
                return (latitude, longitude);
            }

            return null;
        }
    }
}
