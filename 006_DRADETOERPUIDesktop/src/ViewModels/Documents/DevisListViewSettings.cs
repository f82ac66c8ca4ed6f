/*
 * Holds the search, status, date-range, user and paging choices for a devis list, on top of
 * DesktopViewSettings.
 */
using System;
using System.Collections.Generic;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    public class DevisListViewSettings : DesktopViewSettings
    {
        /// <summary>
        /// Each entry pairs a StatutDevis with a bool flag; the list starts empty rather than null.
        /// </summary>
        public List<Tuple<StatutDevis, bool>> AvailableStatuts { get; set; } = new();
        public string SearchTerm { get; set; } = string.Empty;
        public DateTime? FiltreDateFrom { get; set; }
        public DateTime? FiltreDateTo { get; set; }
        public List<int> SelectedUsersIds { get; set; } = new();
        /// <summary>
        /// Nullable, so no page size need be stored.
        /// </summary>
        public int? PageSize { get; set; }
    }
}
