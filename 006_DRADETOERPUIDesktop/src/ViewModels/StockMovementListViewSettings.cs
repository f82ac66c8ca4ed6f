/*
 * Holds the stock movement list's date range, type, search text, per-status flags and page size,
 * as a settings object based on ERPViewSettings.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

public class StockMovementListViewSettings : ERPViewSettings
{
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public StockMovementType? SelectedType { get; set; }
    public string SearchTerm { get; set; } = string.Empty;
    /// <summary>
    /// Pairs each movement status with a flag, and starts as an empty list rather than null.
    /// </summary>
    public List<Tuple<StockMovementStatus, bool>> AvailableStatuts { get; set; } = [];
    public int? PageSize { get; set; }
}
