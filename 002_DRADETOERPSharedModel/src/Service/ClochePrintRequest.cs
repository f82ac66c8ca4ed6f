/*
 * Asks for one cloche to be printed, passing the item together with its company id.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class ClochePrintRequest
{
    public ClocheToEdit? ItemToPrint { get; set; }
    public int CompanyId { get; set; }
}
