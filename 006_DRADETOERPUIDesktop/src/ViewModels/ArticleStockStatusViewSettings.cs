/*
 * Holds the filter state for the stock status view: a search term, a selected stock location,
 * selected family ids, an alerts-only flag, an active-items flag and an optional page size.
 */
using System.Collections.Generic;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

public partial class ArticleStockStatusViewSettings : DesktopViewSettings
{
    public string SearchTerm { get; set; } = string.Empty;

    public StockLocationToList SelectedLocation { get; set; }

    public List<int> SelectedFamiliesIds { get; set; } = new();

    public bool OnlyAlerts { get; set; }

    /// <summary>
    /// Defaults to true, so only active items are shown until this is changed.
    /// </summary>
    public bool FilterOnlyActiveItems { get; set; } = true;

    /// <summary>
    /// Null means no page size has been chosen.
    /// </summary>
    public int? PageSize { get; set; }
}
