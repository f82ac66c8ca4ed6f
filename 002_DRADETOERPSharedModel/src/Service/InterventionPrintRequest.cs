/*
 * Carries an optional intervention to print together with a required company id.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class InterventionPrintRequest
{
    public InterventionToEdit? ItemToPrint { get; set; }
    public int CompanyId { get; set; }
}
