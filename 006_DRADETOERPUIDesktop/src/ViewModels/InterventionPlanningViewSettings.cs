/*
 * Holds the user's choices for the intervention planning view: date and postal-code filters,
 * completion and planning status filters, the intervention and site baskets with their search
 * terms, sort columns and display modes, and the selected user ids. It is a plain settable
 * property bag extending DesktopViewSettings, with no logic of its own.
 */
using System;
using System.Collections.Generic;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    public class InterventionPlanningViewSettings : DesktopViewSettings
    {
        /// <summary>
        /// Without initialisers, these take C# defaults: DateTime.MinValue for both dates, null for
        /// FilterCodePostal and false for the four status flags.
        /// </summary>
        public DateTime FilterStartDate { get; set; }
        public DateTime FilterEndDate { get; set; }
        public string FilterCodePostal { get; set; }
        public bool FilterInterventionsTerminees { get; set; }
        public bool FilterInterventionsNonTerminees { get; set; }
        public bool FilterInterventionsPlanifiees { get; set; }
        public bool FilterInterventionsNonPlanifiees { get; set; }

        public bool InterventionBasketCECloche { get; set; }
        public bool InterventionBasketCEParatonnerre { get; set; }
        public bool InterventionBasketDepannage { get; set; }
        public bool InterventionBasketTravaux { get; set; }
        /// <summary>
        /// Left null by default, unlike SelectedUsersIds, so readers must handle a missing list;
        /// the origin site is likewise null until set.
        /// </summary>
        public List<int> UnplannedInterventionsBasketIdsToLoad { get; set; }
        public SiteToList UnplannedInterventionsBasketOriginSite { get; set; }

        public bool SiteFilter_CECloche { get; set; }
        public bool SiteFilter_CEParatonnerre { get; set; }
        public List<int> SiteBasketIdsToLoad { get; set; }
        public SiteToList SiteBasketOriginSite { get; set; }

        /// <summary>
        /// From here on every property has an explicit default: search terms and postal codes start
        /// empty rather than null, and the visibility and filter flags start true.
        /// </summary>
        public bool FilterOnlyActiveItems { get; set; } = true;
        public string PlanningSearchTerm { get; set; } = string.Empty;
        public bool IsSaturdayVisible { get; set; } = true;
        public bool IsSundayVisible { get; set; } = true;
        public string InterventionBasketSearchTerm { get; set; } = string.Empty;
        public string InterventionBasketCodePostal { get; set; } = string.Empty;
        /// <summary>
        /// Sort settings name a member path as a string; both baskets start sorted by Id in
        /// ascending order.
        /// </summary>
        public string InterventionSortMemberPath { get; set; } = "Id";
        public bool InterventionSortIsAscending { get; set; } = true;
        public string SiteSortMemberPath { get; set; } = "Id";
        public bool SiteSortIsAscending { get; set; } = true;
        /// <summary>
        /// Both view modes start at Card, value 1, not at the enum zero value Line.
        /// </summary>
        public UnplannedInterventionViewMode InterventionViewMode { get; set; } = UnplannedInterventionViewMode.Card;
        public bool SiteFilter_InterventionError { get; set; } = true;
        public bool SiteFilter_InterventionWarning { get; set; } = true;
        public string SiteBasketCodePostal { get; set; } = string.Empty;
        public string SiteBasketSearchTerm { get; set; } = string.Empty;
        public SiteToPlanViewMode SiteViewMode { get; set; } = SiteToPlanViewMode.Card;
        /// <summary>
        /// Starts as an empty list, so an unset selection is empty rather than null.
        /// </summary>
        public List<int> SelectedUsersIds { get; set; } = new List<int>();

        /// <summary>
        /// Two separate enums with the same Line and Card values, one for each basket view mode.
        /// </summary>
        public enum SiteToPlanViewMode
        {
            Line = 0,
            Card = 1,
        }

        public enum UnplannedInterventionViewMode
        {
            Line = 0,
            Card = 1,
        }
    }
}
