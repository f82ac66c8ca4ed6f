/*
 * Edit model for a contract type in which every field, including the flags and IsActive, is
 * nullable, so an unset value stays distinct from false or zero.
 */
namespace DRADETO.ERP.Shared.Model;

public class TypeContratToEdit
{
    public int? Id { get; set; }
    public int? CompanyId { get; set; }
    public string? Nom { get; set; }
    public string? Description { get; set; }
    public int? NbInterventionsAn { get; set; }
    public bool? ContratCloche { get; set; }
    public bool? ContratParatonnerre { get; set; }
    public bool? IsActive { get; set; }
}
