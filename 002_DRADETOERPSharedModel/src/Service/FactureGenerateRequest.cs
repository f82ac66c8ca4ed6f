/*
 * Asks for an invoice to be generated from the FactureToEdit held in ItemToSave.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class FactureGenerateRequest
{
    public FactureToEdit? ItemToSave { get; set; }
}
