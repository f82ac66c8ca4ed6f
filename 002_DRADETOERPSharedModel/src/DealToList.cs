/*
 * Carries one deal row for lists: company, an id kept as text, caption, optional date, predicted
 * costs and sales, and main customer name.
 */
namespace DRADETO.ERP.Shared.Model;

public class DealToList
{
    public int Id { get; set; }

    public int CompanyId { get; set; }

    public string EbpId { get; set; }

    public string Caption { get; set; }

    public DateTime? DealDate { get; set; }

    public decimal? PredictedCosts { get; set; }

    public decimal? PredictedSales { get; set; }

    public string MainCustomerName { get; set; }
}
