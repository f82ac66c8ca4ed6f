using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

/// <summary>
/// Persisted state for the Articles list screen.
/// Inherits <see cref="DesktopViewSettings"/> and adds
/// the articles-specific filter properties (search term, active-only toggle, selected families).
/// </summary>
public class ArticlesListViewSettings : DesktopViewSettings
{
    /// <summary>
    /// Null means no page size has been saved.
    /// </summary>
    public int? PageSize { get; set; }

    /// <summary>The last search term typed by the user.</summary>
    public string  SearchTerm          { get; set; } = string.Empty;

    /// <summary>True = show active items only. Default on first launch.</summary>
    public bool      FilterOnlyActiveItems { get; set; } = true;
    /// <summary>
    /// Stored as ids rather than family objects, so the selection can be matched against a freshly
    /// loaded family list.
    /// </summary>
    public List<int> SelectedFamiliesIds   { get; set; } = new();
}
