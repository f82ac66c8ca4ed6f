/*
 * Invoice search criteria: company, client, site, a short DocumentType and Statut or a
 * StatutFacture list, issue and due date ranges, and export filters, all nullable except the two
 * EBP history flags.
 */
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class FactureSearchRequest : BaseSearchRequest
{
    public int? CompanyId { get; set; }
    public int? ClientId { get; set; }
    public int? SiteId { get; set; }
    public short? DocumentType { get; set; }
    public short? Statut { get; set; }
    public List<StatutFacture>? StatutList { get; set; }
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public DateTime? DateEcheanceFrom { get; set; }
    public DateTime? DateEcheanceTo { get; set; }
    public int? ExportId { get; set; }
    /// <summary>
    /// Nullable bool, so exported, not exported and unset are three separate states.
    /// </summary>
    public bool? IsExported { get; set; }
    /// <summary>
    /// Both EBP flags are plain bools that default to false; they can be true together, and nothing
    /// in this class checks one against the other.
    /// </summary>
    public bool IncludeEbpHistory { get; set; }
    public bool OnlyEbpHistory { get; set; }
}
