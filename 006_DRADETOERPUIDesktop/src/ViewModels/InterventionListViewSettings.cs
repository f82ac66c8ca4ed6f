/*
 * Holds the list's saved filters. The defaults are an empty search, active items only, no postal
 * code or date limits, no selected states or users, and no page size.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Filtres et préférences d'affichage conservés pour la liste des interventions.
    /// </summary>
    public class InterventionListViewSettings : DesktopViewSettings
    {
        public string? SearchTerm { get; set; } = string.Empty;
        public bool FilterOnlyActiveItems { get; set; } = true;
        public string? FilterCodePostal { get; set; }
        public DateTime? FilterStartDate { get; set; }
        public DateTime? FilterEndDate { get; set; }
        public List<InterventionEtatPlanification> SelectedEtatsIntervention { get; set; } = new();
        public List<int> SelectedUsersIds { get; set; } = new();
        /// <summary>
        /// Null means no page size has been stored.
        /// </summary>
        public int? PageSize { get; set; }
    }
}
