/*
 * Returns InterventionClocheToEdit rows for editing, or a null list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionCloche_GetAllForEditResponse
{
    public List<InterventionClocheToEdit>? Items { get; set; }
}
