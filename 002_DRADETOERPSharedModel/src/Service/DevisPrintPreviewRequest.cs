/*
 * Print-preview request for a quote, carrying the IsDuplicata and SansPrix flags alongside the
 * item.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisPrintPreviewRequest
{
    public DevisToEdit? ItemToPrint { get; set; }

    public bool IsDuplicata { get; set; }
    public bool SansPrix { get; set; }
}
