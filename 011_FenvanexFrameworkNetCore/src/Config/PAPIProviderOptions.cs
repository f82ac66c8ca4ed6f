/*
 * Settings for outgoing calls: a default user-agent string and base search URLs for a
 * company-search service and an address-search service.
 */
namespace Fenvanex.Framework.Net.Core.Config;

public class PAPIProviderOptions
{
    public string UserAgent { get; set; } = "Fenvanex-Framework-Default";
    public string RechercheEntreprises_BaseUrl { get; set; } = "https://recherche-entreprises.api.gouv.fr/search";
    public string ApiAdresse_BaseUrl { get; set; } = "https://api-adresse.data.gouv.fr/search";
}
