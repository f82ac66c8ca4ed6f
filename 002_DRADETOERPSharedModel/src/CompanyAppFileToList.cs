/*
 * Extends ERPAppFileToList with the owning company, three independent default flags for Devis,
 * Facture and Avoir, IsMerged, an optional Ordre and an active flag.
 */
namespace DRADETO.ERP.Shared.Model;

public class CompanyAppFileToList : ERPAppFileToList
{
    public Int32? CompanyId { get; set; }
    public Boolean IsDefaultDevis { get; set; }
    public Boolean IsDefaultFacture { get; set; }
    public Boolean IsDefaultAvoir { get; set; }
    public Boolean IsMerged { get; set; }
    public Int32? Ordre { get; set; }
    public Boolean IsActive { get; set; }
}
