/*
 * Carries what a paratonnerre intervention print needs: the item to print, an optional date and
 * user id, and a company id.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionParatonnerrePrintRequest
{
    public InterventionParatonnerreToEdit ItemToPrint { get; set; }
    public DateOnly? DateIntervention { get; set; }
    public int? UtilisateurId { get; set; }
    public int CompanyId { get; set; }
}
