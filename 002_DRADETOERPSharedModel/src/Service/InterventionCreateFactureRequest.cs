/*
 * Asks for an invoice to be created from one intervention, with an optional company id.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionCreateFactureRequest
{
    public int InterventionId { get; set; }
    public int? CompanyId { get; set; }
}
