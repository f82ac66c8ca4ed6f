using DRADETO.ERP.Shared.Model;
using Fenvanex.Framework.Net.Data.PostgreSQL;
using Fenvanex.Framework.Net.WebApi.Core.Extensions;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Fenvanex.Framework.Net.WebApi.Core.Services;

namespace Fenvanex.Example.Server;

/// <summary>
/// Réglages de l'hôte (section "AppSettings").
/// </summary>
public class ExampleSettings : WebApiSettingsBase { }

/// <summary>
/// Hôte d'exemple du framework serveur : contrôleurs de 007 sur le dépôt PostgreSQL de 005.
/// </summary>
public static class ExampleServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });

        builder.Services.AddFenvanexAuth<AuthenticatedUser, ExampleSettings, DbAppRepositoryPostgres<ExampleSettings, AuthenticatedUser>>(builder.Configuration, "ERP");
        builder.Services.AddScoped<AppFileService<AuthenticatedUser, ExampleSettings>>();
        Directory.CreateDirectory(builder.Configuration["AppSettings:TempDirectory"]); // les envois y attendent leur enregistrement
        builder.Services.AddControllers().AddApplicationPart(typeof(ExampleServer).Assembly); // aussi quand un test démarre l'hôte

        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapControllers();
        return app;
    }
}
