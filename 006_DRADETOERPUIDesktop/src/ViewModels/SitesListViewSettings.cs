using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Display and filter preferences for the sites list, layered on the shared desktop view
    /// settings. The defaults below mean the list starts with only active items shown, no alert
    /// filters set and the map hidden.
    /// </summary>
    public class SitesListViewSettings : DesktopViewSettings
    {
        /// <summary>
        /// Gets or sets the current search term string.
        /// </summary>
        public string SearchTerm { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the active postal code filter value.
        /// </summary>
        public string? FilterCodePostal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only active items filter is enabled.
        /// </summary>
        public bool FilterOnlyActiveItems { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether filtering by Bell (Cloche) is enabled.
        /// </summary>
        public bool FilterAlerteInterventionCloche { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether filtering by Paratonnerre is enabled.
        /// </summary>
        public bool FilterAlerteInterventionParatonnerre { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether filtering by CE Issue is enabled for Bells (Cloches).
        /// </summary>
        public bool FilterAlerteCECloche { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether filtering by CE Issue is enabled for Lightning Rods (Paratonnerres).
        /// </summary>
        public bool FilterAlerteCEParatonnerre { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether the interactive map is visible.
        /// </summary>
        public bool IsMapVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets the custom grid page size (rows per page).
        /// </summary>
        public int? PageSize { get; set; }
    }
}
