/*
 * Asks for an intervention to be generated for a company from the InterventionToEdit held in
 * ItemToSave.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionGenerateRequest
{
    public int CompanyId { get; set; }
    public InterventionToEdit? ItemToSave { get; set; }
}
