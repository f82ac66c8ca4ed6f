/*
 * Requests the interventions linked to the quotes whose ids are listed.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class DevisGetInterventionsIdsRequest
{
    public List<int>? DevisIds { get; set; }
}
