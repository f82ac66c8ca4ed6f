/*
 * Print-preview request carrying the FactureToEdit to render.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class FacturePrintPreviewRequest
{
    public FactureToEdit? ItemToPrint { get; set; }
}
