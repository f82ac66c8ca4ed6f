/*
 * Contract for geocoding a text query into a full response with a limit defaulting to 1, or into a
 * nullable latitude/longitude pair.
 */
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Model;

namespace Fenvanex.Framework.Net.Core.Services.PAPIs;

public interface IPAPIGeocodingService
{
    Task<PAPIGeocodingResponse> GeocodeAsync(string query, int limit = 1, string index = null, CancellationToken cancellationToken = default);
    Task<(double Latitude, double Longitude)?> GetCoordinatesAsync(string query, string index = null, CancellationToken cancellationToken = default);
}
