/*
 * VAT edit model with an optional Id and Rate, a required CompanyId and an independent IsDefault
 * flag.
 */
namespace DRADETO.ERP.Shared.Model;

public class VatToEdit
{
    public int? Id { get; set; }
    public int CompanyId { get; set; }
    public string? Description { get; set; }
    public decimal? Rate { get; set; }
    public string? CodeComptable { get; set; }
    public bool IsDefault { get; set; }
}
