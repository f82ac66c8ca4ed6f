/*
 * Search criteria for quote commands: company, client, a short Statut or a StatutDevis list, stock
 * movement statuses, and creation and validity date ranges, all optional.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class DevisCommandsSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public short? Statut { get; set; }
    
    public List<StatutDevis>? StatutList { get; set; }

    /// <summary>
    /// Both the list and its entries are nullable, so null can be one of the statuses sent.
    /// </summary>
    public List<StockMovementStatus?>? StatutMovementList { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public DateTime? DateValiditeFrom { get; set; }
    public DateTime? DateValiditeTo { get; set; }
}
