/*
 * Quote search criteria: company, client, site, a short Statut or a StatutDevis list, creation and
 * validity date ranges, and author and seller filters, all nullable.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class DevisSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public int? SiteId { get; set; }
    public short? Statut { get; set; }
    public List<StatutDevis>? StatutList { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public DateTime? DateValiditeFrom { get; set; }
    public DateTime? DateValiditeTo { get; set; }
    public int? UserId { get; set; }
    public int? SellerUserId { get; set; }
    /// <summary>
    /// This list sits beside the single SellerUserId, so both can be set at once and nothing in
    /// this class reconciles them.
    /// </summary>
    public List<int>? SellerUserIds { get; set; }
}
