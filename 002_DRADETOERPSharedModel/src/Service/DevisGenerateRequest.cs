/*
 * Asks for a quote to be generated from the DevisToEdit held in ItemToSave.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisGenerateRequest
{
    public DevisToEdit? ItemToSave { get; set; }
}
