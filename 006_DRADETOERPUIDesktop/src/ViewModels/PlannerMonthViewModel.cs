/*
 * Groups one planner month: its label, start date, day cells, the intervention pieces laid out for
 * display and the number of rows its grid needs. Every value comes from the constructor, and only
 * MaxRows can be changed afterwards.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Modèle de vue pour un mois dans le planning
    /// </summary>
    public class PlannerMonthViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public string MonthLabel { get; }
        public DateTime MonthStart { get; }
        public List<PlannerDayViewModel> Days { get; }
        /// <summary>Collection préparée pour l'affichage dans la grille.</summary>
        public ObservableCollection<PlannerInterventionViewModel> DisplayInterventions { get; }
        public int MaxRows { get; set; }

        public PlannerMonthViewModel(string monthLabel, DateTime monthStart, List<PlannerDayViewModel> days,
            ObservableCollection<PlannerInterventionViewModel> displayInterventions, int maxRows)
        {
            MonthLabel = monthLabel;
            MonthStart = monthStart;
            Days = days;
            // Keeps the caller's collection itself, so pieces the caller adds to it later also
            // appear through this property.
            DisplayInterventions = displayInterventions;
            MaxRows = maxRows;
        }
    }
}
