/*
 * Returns InterventionParatonnerreDescenteToEdit rows for editing, or a null list.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionParatonnerreDescente_GetAllForEditResponse
{
    public List<InterventionParatonnerreDescenteToEdit>? Items { get; set; }
}
