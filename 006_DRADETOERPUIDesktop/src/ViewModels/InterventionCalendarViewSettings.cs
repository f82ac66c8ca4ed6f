using System;
using System.Collections.Generic;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Settings for the intervention calendar view (filters)
    /// </summary>
    public class InterventionCalendarViewSettings : DesktopViewSettings
    {
        /// <summary>
        /// Filter start date
        /// </summary>
        public DateTime FilterStartDate { get; set; }
        /// <summary>
        /// Search term for the planning view; defaults to an empty string rather than null, so a
        /// settings object that has never been filled in still carries a usable non-null term.
        /// </summary>
        public string PlanningSearchTerm { get; set; } = string.Empty;

        /// <summary>
        /// Filter end date
        /// </summary>
        public DateTime FilterEndDate { get; set; }

        /// <summary>
        /// Filter by postal code
        /// </summary>
        public string? FilterCodePostal { get; set; }

        /// <summary>
        /// Filter: show only completed interventions
        /// </summary>
        public bool FilterInterventionsTerminees { get; set; } = false;

        /// <summary>
        /// Filter: show only non-completed interventions
        /// </summary>
        public bool FilterInterventionsNonTerminees { get; set; } = false;

        /// <summary>
        /// Show Saturday in the calendar?
        /// </summary>
        public bool IsSaturdayVisible { get; set; } = true;

        /// <summary>
        /// Show Sunday in the calendar?
        /// </summary>
        public bool IsSundayVisible { get; set; } = true;

        /// <summary>
        /// Ids of the selected users
        /// </summary>
        public List<int> SelectedUsersIds { get; set; } = new();
    }
}
