/*
 * Registers the options callback for PAPIProviderOptions and adds typed HttpClient registrations
 * for the company and geocoding services, so both can be resolved through dependency injection;
 * returns the same collection for chaining.
 */
using Fenvanex.Framework.Net.Core.Services.PAPIs;
using Microsoft.Extensions.DependencyInjection;
using Fenvanex.Framework.Net.Core.Config;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class PAPIServiceExtensions
    {
        public static IServiceCollection AddPAPIClient(this IServiceCollection services, Action<PAPIProviderOptions> configureOptions)
        {
            services.Configure(configureOptions);

            services.AddHttpClient<IPAPICompanyService, PAPICompanyService>();
            services.AddHttpClient<IPAPIGeocodingService, PAPIGeocodingService>();

            return services;
        }
    }
}
