/*
 * Registers everything token authentication needs in one call: NLog as the only logging provider,
 * the application loggers, settings bound from the AppSettings section, a memory cache, the Active
 * Directory manager, the token manager, the password hasher, a TRepo repository and the
 * FenvanexScheme handler. For each scope, the repository receives the bound settings, the hasher
 * and a logger through its constructor. The connection string is read once here and shared by
 * every repository instance. Calling this also changes process-wide state: the NLog configuration
 * and Dapper's name mapping.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.WebApi.Core.Cache;
using Fenvanex.Framework.Net.WebApi.Core.LDAP;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Dapper;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NLog.Web;

namespace Fenvanex.Framework.Net.WebApi.Core.Extensions;

/// <summary>
/// Méthodes d'extension pour l'enregistrement des services d'authentification dans l'injection de dépendances.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Configure l'authentification API Fenvanex par jeton, avec LDAP, cache et repository Dapper.
    /// </summary>
    public static IServiceCollection AddFenvanexAuth<TAuthenticatedUser, TSettings, TRepo>(
        this IServiceCollection services,
        IConfiguration configuration,
        string connectionStringName)
        where TAuthenticatedUser : AuthenticatedUserBase
        where TSettings : WebApiSettingsBase
        where TRepo : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    {
        // ================= NLog =================
        NLog.LogManager.Configuration = NLogConfigurationBuilder.CreateConfig("webapi-core", new[] { new LogRule("*", NLog.LogLevel.Info) });

        // ClearProviders drops every logging provider registered earlier, so NLog is the only one
        // left.
        services.AddLogging(loggingBuilder =>
        {
            loggingBuilder.ClearProviders();
            loggingBuilder.AddNLogWeb();
        });

        // ================= Logger applicatif =================
        services.AddTransient(typeof(IAppLogger<>), typeof(AppLogger<>));

        // The non-generic IAppLogger is served by an AppLogger whose category is TSettings.
        services.AddTransient(typeof(IAppLogger), typeof(AppLogger<TSettings>));
        // This is a global Dapper switch for the whole process: a column such as user_name then
        // maps to a property named UserName.
        DefaultTypeMap.MatchNamesWithUnderscores = true;

        var settingsSection = configuration.GetSection("AppSettings");
        // ValidateOnStart makes the host fail at startup rather than on first use, so a missing
        // Secret or one of 31 characters stops it.
        services.AddOptions<TSettings>()
            .Bind(settingsSection)
            .Validate(
                settings => !string.IsNullOrEmpty(settings.Secret)
                            && settings.Secret.Length >= 32,
                "Le secret JWT doit faire au moins 32 caractères."
            )
            .ValidateOnStart();

        // TryAdd keeps any TimeProvider registered earlier, such as a fake one in tests.
        services.TryAddSingleton(System.TimeProvider.System);

        services.AddMemoryCache();
        services.AddSingleton<ICacheManager, MemoryCacheManager>();

        services.AddScoped<ILdapManager, ActiveDirectoryManager>();
        services.AddScoped<ITokenManager<TSettings, TAuthenticatedUser>, TokenManager<TSettings, TAuthenticatedUser>>();
        services.AddScoped<IPasswordHasher<TAuthenticatedUser>, PasswordHasher<TAuthenticatedUser>>();

        // Read once at registration, so a missing name throws during startup and not on a request.
        string connectionString = configuration.GetConnectionString(connectionStringName)
            ?? throw new InvalidOperationException($"La chaîne de connexion '{connectionStringName}' est introuvable.");

        services.AddScoped<IDbAppRepositoryBase<TAuthenticatedUser>>(sp =>
        {
            var settings = sp.GetRequiredService<IOptions<TSettings>>().Value;
            var logger = sp.GetRequiredService<IAppLogger<TRepo>>();
            var passwordHasher = sp.GetRequiredService<IPasswordHasher<TAuthenticatedUser>>();

            // Activator.CreateInstance needs a public TRepo constructor that takes these four
            // arguments in this order; otherwise resolving the repository throws
            // MissingMethodException.
            return (IDbAppRepositoryBase<TAuthenticatedUser>)Activator.CreateInstance(
                typeof(TRepo),
                connectionString,
                settings,
                passwordHasher,
                logger
            )!;
        });

        // Both defaults name the scheme registered just below, so endpoints that require
        // authentication without naming a scheme go through the token handler.
        services.AddAuthentication(options =>
        {
            options.DefaultAuthenticateScheme = "FenvanexScheme";
            options.DefaultChallengeScheme = "FenvanexScheme";
        })
        .AddScheme<TokenAuthOptions, FenvanexTokenHandler<TSettings, TAuthenticatedUser>>("FenvanexScheme", o => { });

        return services;
    }
}
