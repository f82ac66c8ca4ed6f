/*
 * Builds a weekly calendar model for planning interventions and moves an intervention when it is
 * dropped on a day or a week. A PlannedWeekViewModel takes a CalendarWeek and its interventions.
 * It creates seven PlannedDayViewModel columns, each with its matching observation. It then lays
 * every intervention out as a PlannedInterventionViewModel with a column, span and row, so
 * overlapping bars stack on separate rows. HandleCalendarDrop fetches the editable intervention
 * from the service, shifts its planned dates, saves it, then broadcasts a change message and
 * reloads the data.
 */
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using GongSolutions.Wpf.DragDrop;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using Mapster;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	#region Composants du calendrier hebdomadaire

	/// <summary>
	/// Représente une semaine du calendrier (lundi-dimanche).
	/// </summary>
	public class CalendarWeek
	{
		public DateOnly StartDate { get; }
		public DateOnly EndDate { get; }

		/// <summary>
		/// Uses ISO 8601 week numbering of the start date, so a week starting in late December can
		/// be labelled week 1.
		/// </summary>
		public string Label => $"Semaine {GetIsoWeekNumber(StartDate)}";
		
		public string DateRangeLabel => $"Du {StartDate:dd/MM} au {EndDate:dd/MM/yyyy}";

		public CalendarWeek(DateOnly start, DateOnly end)
		{
			StartDate = start;
			EndDate = end;
		}

		private static int GetIsoWeekNumber(DateOnly date)
		{
			// ISOWeek only accepts DateTime, so the DateOnly is converted at midnight.
			var dt = new DateTime(date.Year, date.Month, date.Day);
			return ISOWeek.GetWeekOfYear(dt);
		}

		public override string ToString() => $"{Label} ({DateRangeLabel})";
	}

	/// <summary>
	/// Représente un jour de la semaine (colonne du calendrier).
	/// </summary>
	public class PlannedDayViewModel
	{
		public DateOnly Date { get; }
		/// <summary>
		/// The French culture is fixed here, so day names stay French whatever the machine's
		/// culture is.
		/// </summary>
		public string DayName => Date.ToString("ddd", new CultureInfo("fr-FR")); // Lun., Mar...
		public string DayNumber => $"{Date.Day:00}"; // 09, 10...
		public string DayMonth => $"{Date.ToDateTime():MMMM}"; // septembre, octobre...
		public string DayDisplay => DayNumber + " " + DayMonth;

		public PlannedWeekViewModel ParentWeek { get; }
		/// <summary>
		/// Null when no observation matches this date.
		/// </summary>
		public PlanningObservationToList? PlanningObservation { get; }

		public PlannedDayViewModel(DateOnly date, PlannedWeekViewModel parentWeek, PlanningObservationToList? planningObservation)
		{
			Date = date;
			ParentWeek = parentWeek;
			PlanningObservation = planningObservation;
		}
	}

	/// <summary>
	/// Représente une semaine du planning avec ses interventions (pour DataGrid).
	/// </summary>
	public class PlannedWeekViewModel
	{
		public CalendarWeek Week { get; }
		public ObservableCollection<BInterventionToPlan> Interventions { get; }
		public List<PlannedDayViewModel> Days { get; }
		public List<PlannedInterventionViewModel> DisplayInterventions { get; }
		
		public int TotalCount => Interventions.Count;
		/// <summary>
		/// An intervention counts as done once Date_Intervention is set; pending is the exact
		/// complement, so CompletedCount + PendingCount always equals TotalCount.
		/// </summary>
		public int CompletedCount => Interventions.Count(i => i.Date_Intervention != null);
		public int PendingCount => Interventions.Count(i => i.Date_Intervention == null);
		public string SummaryText => $"{CompletedCount}/{TotalCount} réalisée(s)";
		/// <summary>
		/// Example: 3 interventions with 1 done gives CertainesInterventionsNonRealisees; 3 with 3
		/// done gives ToutesInterventionsRealisees.
		/// </summary>
		public WeekSummaryLevel SummaryLevel => TotalCount switch
		{
			0 => WeekSummaryLevel.AucuneIntervention,
			> 0 when CompletedCount == 0 => WeekSummaryLevel.AucuneInterventionRealisee,
			> 0 when CompletedCount < TotalCount => WeekSummaryLevel.CertainesInterventionsNonRealisees,
			> 0 when CompletedCount == TotalCount => WeekSummaryLevel.ToutesInterventionsRealisees,
			_ => WeekSummaryLevel.AucuneIntervention
		};
		public bool HasInterventions => TotalCount > 0;

		/// <summary>
		/// Never below 1, so an empty week still reserves one row in the grid.
		/// </summary>
		public int MaxRows { get; }

		public PlannedWeekViewModel(CalendarWeek week, ObservableCollection<BInterventionToPlan> interventions, List<PlanningObservationToList> planningObservations, bool isSaturdayVisible = true, bool isSundayVisible = true)
		{
			Week = week;
			Interventions = interventions;

			Days = new List<PlannedDayViewModel>();
			// All seven days are built even when the weekend is hidden; the visibility flags only
			// filter interventions below.
			for (int i = 0; i < 7; i++)
			{
				var dayDate = Week.StartDate.AddDays(i);
				// If several observations share a date, only the first is attached; a null list
				// leaves every day without an observation.
				var obsForDay = planningObservations?.FirstOrDefault(o => o.DateObservation.HasValue && o.DateObservation.Value == dayDate);
				Days.Add(new PlannedDayViewModel(dayDate, this, obsForDay));
			}

			var occupied = new List<bool[]>();
			var displays = new List<PlannedInterventionViewModel>();

			// Sorting by start and then by longest duration lets the first-fit packing below place
			// long bars on the lower rows first.
			foreach (var inter in Interventions.OrderBy(i => i.Date_Planifiee_Debut).ThenByDescending(i => (i.Date_Planifiee_Fin?.DayNumber ?? 0) - (i.Date_Planifiee_Debut?.DayNumber ?? 0)))
			{
				if (!inter.Date_Planifiee_Debut.HasValue || !inter.Date_Planifiee_Fin.HasValue) continue;

				// Clipping to the week makes intStart later than intEnd for an intervention
				// entirely outside it; the visibility loop then never runs and the intervention is
				// skipped.
				var intStart = inter.Date_Planifiee_Debut.Value < Week.StartDate ? Week.StartDate : inter.Date_Planifiee_Debut.Value;
				var intEnd = inter.Date_Planifiee_Fin.Value > Week.EndDate ? Week.EndDate : inter.Date_Planifiee_Fin.Value;
				// Vérifier qu'au moins un jour de l'intervention est visible
				bool hasVisibleDay = false;
				// Example: with both weekend days hidden, an intervention clipped to
				// Saturday–Sunday finds no visible day and is not shown.
				for (var dt = intStart; dt <= intEnd; dt = dt.AddDays(1))
				{
					bool isSaturday = dt.DayOfWeek == System.DayOfWeek.Saturday;
					bool isSunday = dt.DayOfWeek == System.DayOfWeek.Sunday;
					if ((isSaturday && !isSaturdayVisible) || (isSunday && !isSundayVisible))
						continue;
					hasVisibleDay = true;
					break;
				}
				if (!hasVisibleDay) continue;
				// Example: an intervention from Wednesday to the next Tuesday gives col 2, intEnd
				// clipped to EndDate (Sunday), span 5 and isToNext true.
				var col = intStart.DayNumber - Week.StartDate.DayNumber;
				var span = intEnd.DayNumber - intStart.DayNumber + 1;

				if (col < 0) col = 0;
				// Keeps the bar inside the 7-column grid; if col is already 7 or more, span drops
				// to zero or below and the intervention is skipped, so the array indexes below
				// stay in range.
				if (col + span > 7) span = 7 - col;
				if (span <= 0) continue;

				var isFromPrev = inter.Date_Planifiee_Debut.Value < Week.StartDate;
				var isToNext = inter.Date_Planifiee_Fin.Value > Week.EndDate;

				int assignedRow = 0;
				// First fit: the lowest row whose cells col..col+span-1 are all free wins, and a
				// new empty row is added when the rows run out, so the loop always ends. Example:
				// A Mon–Wed takes row 0, B Tue–Thu overlaps it and takes row 1, and C Thu–Fri fits
				// back on row 0.
				while (true)
				{
					if (assignedRow >= occupied.Count) occupied.Add(new bool[7]);
					bool canPlaceThere = true;
					for (int i = col; i < col + span; i++)
					{
						if (occupied[assignedRow][i]) { canPlaceThere = false; break; }
					}
					if (canPlaceThere) break;
					assignedRow++;
				}

				// Marks the cells so that later interventions in the loop cannot land on them.
				for (int i = col; i < col + span; i++)
				{
					occupied[assignedRow][i] = true;
				}

				displays.Add(new PlannedInterventionViewModel(inter, col, span, assignedRow, isFromPrev, isToNext));
			}

			DisplayInterventions = displays;
			MaxRows = occupied.Count > 0 ? occupied.Count : 1;
		}
	}

	/// <summary>
	/// Représente une intervention sur une semaine du calendrier (pour superposition).
	/// </summary>
	public class PlannedInterventionViewModel : ObservableObject
	{
		/// <summary>
		/// New bars start highlighted.
		/// </summary>
		private bool _isHighlighted = true; // Affiche les interventions planifiées en couleur par défaut

		public BInterventionToPlan Intervention { get; }
		public SiteToList Site => Intervention.Site;
		public int Column { get; }
		public int ColumnSpan { get; }
		public int Row { get; }
		public bool ContinuesFromPreviousWeek { get; }
		public bool ContinuesToNextWeek { get; }
		public CornerRadius CornerRadius { get; }

		public bool IsHighlighted
		{
			get => _isHighlighted;
			set => SetProperty(ref _isHighlighted, value);
		}

		public PlannedInterventionViewModel(BInterventionToPlan intervention, int column, int columnSpan, int row, bool continuesFromPrev, bool continuesToNext)
		{
			Intervention = intervention;
			Column = column;
			ColumnSpan = columnSpan;
			Row = row;
			ContinuesFromPreviousWeek = continuesFromPrev;
			ContinuesToNextWeek = continuesToNext;

			// 6px de rayon gauche sauf si continue du planning antérieur, 6px droite sauf si continue vers la suite
			double left = continuesFromPrev ? 0 : 6;
			double right = continuesToNext ? 0 : 6;
			// CornerRadius takes topLeft, topRight, bottomRight, bottomLeft, so a bar continuing
			// from the previous week gets square left corners and one continuing to the next week
			// gets square right corners.
			CornerRadius = new CornerRadius(left, right, right, left);
		}
	}

	#endregion

	/// <summary>
	/// ViewModel pour le mode planning des interventions : vue calendrier filtrée + sidebar multi-sélection pour planification en masse.
	/// Supporte le drag&drop dans le calendrier.
	/// </summary>
	internal partial class InterventionPlanningViewModel : ERPViewModelBase<InterventionPlanningViewSettings>, IDropTarget, IDragSource
	{
		#region Drag&Drop

		/// <summary>
		/// Dates for the duration and the offset are read from the dragged list item, but they are
		/// written to the freshly fetched element, which is the one saved.
		/// </summary>
		private async Task HandleCalendarDrop(BInterventionToPlan intervention, PlannedDayViewModel? targetDay, PlannedWeekViewModel? targetWeek)
		{
			// IsBusy stays true for the whole fetch, save and reload, and the finally block resets
			// it even after an exception.
			IsBusy = true;
			try
			{
				// Récupérer l'intervention complète avec ses dates (champs Date_Planifiee_Debut/Fin)
				var elementResult = await _service.InterventionToPlan_GetForEditAsync(intervention.Id!.Value);

				if (elementResult.IsSuccess && elementResult.Data is not null)
				{
					var element = elementResult.Data;

					// Décaler les dates pour conserver la durée
					if (targetDay != null)
					{
						// Example: Monday to Wednesday gives a duration of 2, so a drop on Friday
						// plans Friday to Sunday; with no end date the intervention becomes a
						// single day.
						int duration = intervention.Date_Planifiee_Fin.HasValue
							? intervention.Date_Planifiee_Fin.Value.DayNumber - intervention.Date_Planifiee_Debut!.Value.DayNumber
							: 0;
						element.Date_Planifiee_Debut = targetDay.Date;
						element.Date_Planifiee_Fin = targetDay.Date.AddDays(duration);
					}
					else if (targetWeek != null)
					{
						// A drop on a week keeps the weekday: the whole interval moves by the
						// number of days between the two Mondays. If there is no end date, the end
						// becomes the new start. An intervention not yet planned lands on the Monday.
						var start = intervention.Date_Planifiee_Debut ?? targetWeek.Week.StartDate;
						// offset is the day count from monday to the target week's start, for
						// example 14, and both dates move by that same number of days.
						var monday = this.GetMonday(start);
						var offset = targetWeek.Week.StartDate.DayNumber - monday.DayNumber;
						element.Date_Planifiee_Debut = start.AddDays(offset);
						element.Date_Planifiee_Fin = intervention.Date_Planifiee_Fin?.AddDays(offset) ?? element.Date_Planifiee_Debut;
					}

					// If neither a day nor a week was targeted, the element is saved with its
					// fetched dates unchanged.
					var updateResult = await _service.InterventionToPlan_EditAsync(element);

					if (updateResult.IsSuccess)
					{
						NotifyInfo("Intervention déplacée !");
						// The change message goes out only after a successful save and before this
						// view reloads its own data.
						WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
						await LoadDataCommand.ExecuteAsync(null);
					}
					else
					{
						// On a failed save nothing is reloaded and the calendar keeps its previous
						// layout.
						HandleApiResult(updateResult);
					}
				}
				else
				{
					HandleApiResult(elementResult);
				}
			}
			catch (Exception ex)
			{
				// Exceptions from either service call or from the date arithmetic end here and are
				// logged, and the user gets a generic message.
				_logger.Error(ex, "Erreur lors du drag-drop de déplacement");
				NotifyError("Impossible de déplacer l'intervention.");
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion
	}
}
