using System.Runtime.CompilerServices;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Modèle de vue pour un jour dans le calendrier du planning
    /// </summary>
    public class PlannerDayViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Null for padding cells outside the month; DayNumber is then 0 or less, so DayDisplay
        /// shows an empty string.
        /// </summary>
        public DateOnly? Date { get; }
        public int DayNumber { get; }
        public bool IsActive { get; }
        public string DayOfWeekName { get; }

        /// <summary>Numéro du jour affiché dans la cellule (vide pour les jours hors mois).</summary>
        public string DayDisplay => DayNumber > 0 ? DayNumber.ToString() : string.Empty;

        /// <summary>Socles pour ce jour (planning-observation-to-list), null si aucun socle pour ce jour.</summary>
        public PlanningObservationToList? PlanningObservation { get; }

        /// <summary>
        /// All values are set once here and never change, so no property raises change
        /// notifications; build a new instance to change a day.
        /// </summary>
        public PlannerDayViewModel(DateOnly? date, int dayNumber, bool isActive, string dayOfWeekName,
            PlanningObservationToList? planningObservation)
        {
            Date = date;
            DayNumber = dayNumber;
            IsActive = isActive;
            DayOfWeekName = dayOfWeekName;
            PlanningObservation = planningObservation;
        }
    }
}
