/*
 * Requests a site's cloche rows for editing, optionally tied to one intervention.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionCloche_GetAllForEditRequest
{
    public int SiteId { get; set; }
    public int? InterventionId { get; set; }
}
