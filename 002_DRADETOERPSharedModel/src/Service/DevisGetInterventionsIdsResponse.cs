/*
 * Returns DevisInterventionToList items for the requested quote ids.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisGetInterventionsIdsResponse
{
    public List<DevisInterventionToList>? Items { get; set; }
}
