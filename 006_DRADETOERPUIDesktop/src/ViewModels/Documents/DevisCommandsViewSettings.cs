/*
 * Holds view filter settings: a search term, status and stock-movement status options each paired
 * with a bool, an optional date range and an optional page size.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    public class DevisCommandsViewSettings : DesktopViewSettings
    {
        public string SearchTerm { get; set; } = string.Empty;

        public List<Tuple<StatutDevis, bool>> AvailableStatuts { get; set; } = [];

        public List<Tuple<StockMovementStatus?, bool>> AvailableStatutsMovement { get; set; } = [];

        public DateTime? FiltreDateFrom { get; set; }

        public DateTime? FiltreDateTo { get; set; }

        public int? PageSize { get; set; }
    }
}
