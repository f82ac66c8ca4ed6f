/*
 * Requests a paratonnerre's descente rows for editing, optionally for one existing intervention
 * paratonnerre.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionParatonnerreDescente_GetAllForEditRequest
{
    public int ParatonnerreId { get; set; }
    public int? InterventionParatonnerreId { get; set; }
}
