using Fenvanex.Framework.Net.Core.Model.Service;

namespace DRADETO.ERP.Shared.Model.Service;

/// <summary>
/// Site search; every alert filter is nullable, so null leaves that alert out of the filter.
/// </summary>
public class SiteSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public string? CodePostal { get; set; }
    // Boolean pour activer le filtrage AND ou OR des différents filtres à rechercher
    public bool AlerteFiltersAndMode { get; set; } = true;
	// Alerte Intervention
    public bool? HasAlerteInterventionCloche { get; set; }
    /// <summary>
    /// Like the flag above, this is combined with the other alert filters according to
    /// AlerteFiltersAndMode.
    /// </summary>
    public bool? HasAlerteInterventionParatonnerre { get; set; }
    public bool? HasAlerteCECloche { get; set; }
    public bool? HasAlerteCEParatonnerre { get; set; }
    // Alerte InterventionPlanifiee
    public bool? HasAlerteInterventionWarning { get; set; }
    public bool? HasAlerteInterventionError { get; set; }
    // Interventions
    public bool? HasCECloche { get; set; }
    public bool? HasCEParatonnerre { get; set; }
}
