/*
 * Flat list row for an article family: identifier, company, caption and an optional TauxMarge.
 */
namespace DRADETO.ERP.Shared.Model;

public class ArticleFamilyToList
{
    public Int32 Id { get; set; }
    public Int32 CompanyId { get; set; }
    public String? Caption { get; set; }
    public Decimal? TauxMarge { get; set; }
}
