/*
 * Pairs one devis id with one intervention id as a link row.
 */
namespace DRADETO.ERP.Shared.Model;

public class DevisInterventionToList
{
    public int DevisId { get; set; }
    public int InterventionId { get; set; }
}
