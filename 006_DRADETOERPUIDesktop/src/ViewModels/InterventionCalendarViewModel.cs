/*
 * Builds the intervention planning screen: it loads active technicians, fetches the planned
 * interventions and day observations for the filtered date range, and lays them out either as
 * Monday-based weeks or as a year of month grids. Filter properties write straight into the
 * persisted view settings. The dates, postal code, completion flags and technician checklist
 * reload from the service, while the search term and weekend visibility only re-filter the cached
 * list. LoadPlannedInterventionsAsync fills the two caches and ends in RefreshPlanning, the only
 * place that rebuilds PlannedWeeks and PlannerMonths. Users must be loaded before data, because
 * the search request reads the checklist.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.Shared;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using DRADETO.ERP.Shared.Model;
using HandyControl.Tools;
using Fenvanex.Framework.Net.UI.WPF.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class InterventionCalendarViewModel :
	ERPViewModelBase<InterventionCalendarViewSettings>
{
	//--------------------------------------------------------------------------------
	// Champs services
	//--------------------------------------------------------------------------------

	private readonly IERPService _service;
	/// <summary>
	/// Supplies the current user and permissions, the company and client ids sent with every
	/// search, and the departments configuration used to colour postal codes.
	/// </summary>
	private readonly ERPAccountStore _accountStore;
	private readonly IAppLogger<InterventionCalendarViewModel> _logger;

	private bool _isInitialized;
	private bool _isAdjustingDates;

	/// <summary>
	/// Technician checklist. Each item's IsSelected feeds UsersIds in the intervention search and
	/// is persisted as SelectedUsersIds by SaveSettings.
	/// </summary>
	[ObservablePropertyAttribute]
	private ObservableCollection<ModelBaseToSelect<AppUserToList>>? allUsersToSelect;
	/// <summary>
	/// Single-user filter applied client side in RefreshPlanning. A change runs both generated
	/// change hooks below, so it re-filters and also reloads.
	/// </summary>
	[ObservableProperty]
	private AppUserToList? _selectedUser;
	/// <summary>
	/// Mirrors SelectedUser; it is assigned by the single-argument change hook.
	/// </summary>
	[ObservableProperty]
	private AppUserToList? _lastSelectedUser;
	/// <summary>
	/// Observations for the loaded range. It stays null until the first successful search and is
	/// patched in place after the observation editor closes.
	/// </summary>
	private List<PlanningObservationToList>? _allPlanningObservations;
	/// <summary>
	/// Range kind shown by the date picker: CurrentMonth for the month view and CurrentYear for the
	/// planner view, set in OnPlanningViewModeChanged.
	/// </summary>
	[ObservableProperty]
	private Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker.DateRangeKind viewKindOfRange;

	//--------------------------------------------------------------------------------
	// Informations d'en-tête
	//--------------------------------------------------------------------------------
	public string TabTitle => "Planning";
	public string TabIconKey => "CalendarAccount";

	//--------------------------------------------------------------------------------
	// Filtres généraux
	//--------------------------------------------------------------------------------
	public DateTime FilterStartDate
	{
		get => CurrentSettings.FilterStartDate;
		// Every assignment reloads from the service. Setting both dates in a row, as the
		// IsMonthView and IsPlannerView setters do, therefore starts two loads.
		set
		{
			CurrentSettings.FilterStartDate = value;
			OnPropertyChanged(nameof(FilterStartDate));
			LoadDataCommand.Execute(null);
		}
	}

	public DateTime FilterEndDate
	{
		get => CurrentSettings.FilterEndDate;
		set
		{
			CurrentSettings.FilterEndDate = value;
			OnPropertyChanged(nameof(FilterEndDate));
			LoadDataCommand.Execute(null);
		}
	}

	public string FilterCodePostal
	{
		get => CurrentSettings.FilterCodePostal;
		set
		{
			// Postal code is a server-side filter, so it goes through the intervention search
			// rather than the local re-filter.
			CurrentSettings.FilterCodePostal = value;
			OnPropertyChanged(nameof(FilterCodePostal));
			LoadPlannedInterventionsCommand.Execute(null);
		}
	}

	public bool FilterInterventionsTerminees
	{
		get => CurrentSettings.FilterInterventionsTerminees;
		set
		{
			// Completion flags are passed to the server as InterventionsTerminees and
			// InterventionsNonTerminees on the next search.
			CurrentSettings.FilterInterventionsTerminees = value;
			OnPropertyChanged(nameof(FilterInterventionsTerminees));
			LoadPlannedInterventionsCommand.Execute(null);
		}
	}

	public bool FilterInterventionsNonTerminees
	{
		get => CurrentSettings.FilterInterventionsNonTerminees;
		set
		{
			CurrentSettings.FilterInterventionsNonTerminees = value;
			OnPropertyChanged(nameof(FilterInterventionsNonTerminees));
			LoadPlannedInterventionsCommand.Execute(null);
		}
	}

	public string PlanningSearchTerm
	{
		get => CurrentSettings.PlanningSearchTerm;
		set
		{
			// Only re-filters the cached interventions; no service call is made, so typing costs
			// no round trip.
			CurrentSettings.PlanningSearchTerm = value;
			OnPropertyChanged(nameof(PlanningSearchTerm));
			RefreshPlanning();
		}
	}

	[ObservableProperty]
	private ObservableCollection<PlannedWeekViewModel> _plannedWeeks = [];

	[ObservableProperty]
	private ObservableCollection<PlannerMonthViewModel> _plannerMonths = [];

	[ObservableProperty]
	private string _dragDropStatus = string.Empty;

	/// <summary>
	/// Recomputed for the view by OnDragDropStatusChanged, since it has no backing field of its
	/// own.
	/// </summary>
	public bool HasDragDropStatus => !string.IsNullOrWhiteSpace(DragDropStatus);

	public bool IsSaturdayVisible
	{
		get => CurrentSettings.IsSaturdayVisible;
		set
		{
			// Weekend flags are handed to each PlannedWeekViewModel when weeks are built, so the
			// weeks must be rebuilt for a change to show.
			CurrentSettings.IsSaturdayVisible = value;
			OnPropertyChanged(nameof(IsSaturdayVisible));
			RefreshPlanning();
		}
	}

	public bool IsSundayVisible
	{
		get => CurrentSettings.IsSundayVisible;
		set
		{
			CurrentSettings.IsSundayVisible = value;
			OnPropertyChanged(nameof(IsSundayVisible));
			RefreshPlanning();
		}
	}

	[ObservableProperty]
	private ObservableCollection<AppUserToList> _availableUsers = [];

	public bool CanUserConsultAllInterventions
	{
		get
		{
			// True only when a current user exists and holds Interventions_Read_All. Otherwise
			// LoadUsersAsync pins the filter and checklist to that user.
			if (_accountStore?.CurrentUser is not null
				&& _accountStore.CurrentUser.HasPermission(AccessRights.Interventions_Read_All))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Concatenated from the mode flags. For example, the month view with a selected user gives
	/// "Vue mensuelle pour", and the planner view with no user gives "Vue planning annuel".
	/// </summary>
	public string PlanningViewTitle => "Vue " + (IsMonthView ? "mensuelle" : string.Empty) + (IsPlannerView ? "planning annuel" : string.Empty) + (SelectedUser != null ? " pour" : string.Empty);

	/// <summary>
	/// Constructeur de la vue
	/// </summary>
	/// <param name="logger"></param>
	/// <param name="uiService"></param>
	/// <param name="service"></param>
	/// <param name="settingsService"></param>
	public InterventionCalendarViewModel(IAppLogger<InterventionCalendarViewModel> logger, ErpUIService uiService, IERPService service, ILocalConfigService<InterventionCalendarViewSettings> settingsService, ERPAccountStore accountStore)
   : base(logger, uiService, settingsService)
	{
		// Only stores dependencies; loading waits for InitializeAsync.
		_service = service;
		_accountStore = accountStore;
		_logger = logger;
	}

	/// <summary>
	/// Cached result of the last successful search. It starts empty so that RefreshPlanning can run
	/// before any load.
	/// </summary>
	private List<DRADETO.ERP.UI.Shared.Model.ToEdit.BInterventionToPlan> _allPlannedInterventions = [];

	//--------------------------------------------------------------------------------
	// Méthodes d'initialisation
	//--------------------------------------------------------------------------------

	protected override void InitializeDefaultState()
	{
		base.InitializeDefaultState();
		// Settings are keyed by the concrete type name, the same key SaveSettings writes. Defaults
		// are used when nothing is stored.
		CurrentSettings = _settingsService.Get(GetType().Name) ?? new InterventionCalendarViewSettings();
		Title = "Planning";
		Subtitle = "Planning/Calendrier des interventions";
		IconKey = "CalendarAccount";
		AvailableUsers = [];
		AllUsersToSelect = [];
		InitializeCalendarOptions();
	}

	private void InitializeCalendarOptions()
	{
		ViewKindOfRange = Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker.DateRangeKind.CurrentMonth;
	}

	[ObservableProperty]
	private string _planningViewMode = "Month";

	/// <summary>
	/// Raises the derived flags and the title, aligns the picker's range kind, then rebuilds from
	/// the cache. Because the mode setters assign the mode before the dates, this refresh still
	/// uses the previous date range.
	/// </summary>
	partial void OnPlanningViewModeChanged(string value)
	{
		OnPropertyChanged(nameof(IsMonthView));
		OnPropertyChanged(nameof(IsPlannerView));
		OnPropertyChanged(nameof(PlanningViewTitle));

		if (IsPlannerView)
		{
			ViewKindOfRange = Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker.DateRangeKind.CurrentYear;
		}
		else if (IsMonthView)
		{
			ViewKindOfRange = Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker.DateRangeKind.CurrentMonth;
		}
		RefreshPlanning();
	}

	public bool IsMonthView
	{
		get => PlanningViewMode == "Month";
		set
		{
			// Switching to the month view resets the range to the current month. For example, on
			// 15 March the start becomes 1 March and the end comes from EndOfMonth of that day.
			if (value && PlanningViewMode != "Month")
			{
				PlanningViewMode = "Month";
				FilterStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
				FilterEndDate = FilterStartDate.EndOfMonth();
			}
		}
	}

	public bool IsPlannerView
	{
		get => PlanningViewMode == "Planner";
		set
		{
			// Switching to the planner view resets the range to the current calendar year,
			// starting 1 January.
			if (value && PlanningViewMode != "Planner")
			{
				PlanningViewMode = "Planner";
				FilterStartDate = new DateTime(DateTime.Today.Year, 1, 1);
				FilterEndDate = FilterStartDate.EndOfYear();
			}
		}
	}

	protected override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		// Users are loaded first so that the restored checklist selection is already in
		// AllUsersToSelect when LoadDataCommand builds its request.
		_isInitialized = true;
		await LoadUsersAsync();
		await LoadDataCommand.ExecuteAsync(null);
	}

	/// <summary>
	/// Public entry point that reloads everything through the same command as the date filters.
	/// </summary>
	public void RefreshContent()
	{
		LoadDataCommand.Execute(null);
	}

	//--------------------------------------------------------------------------------
	// Méthodes de chargement / sauvegarde
	//--------------------------------------------------------------------------------

	[RelayCommand]
	private async Task LoadDataAsync()
	{
		await LoadPlannedInterventionsAsync();
	}

	private async Task LoadUsersAsync()
	{
		// Only active technicians are requested. They populate both the checklist and the
		// single-user list.
		ApiResult<Fenvanex.Framework.Net.Core.Model.Service.UserSearchResponse> result = await _service.ErpUsers_Search(new ErpUsersSearchRequest()
		{
			IsActive = true,
			IsTechnicien = true,
		}, default);
		// Nothing is replaced unless the result exists and HandleApiResult accepts it, so a failed
		// call keeps the previous lists.
		if (result is not null && HandleApiResult(result))
		{
			if (result.Data?.Items is not null)
			{
				// The checklist is rebuilt sorted by FullName, and the saved SelectedUsersIds
				// restore each user's checked state.
				AllUsersToSelect = [];
				foreach (var item in result.Data.Items.OrderBy(o => o.FullName))
				{
					ModelBaseToSelect<AppUserToList> addedUser = new(item);
					if (CurrentSettings.SelectedUsersIds?.Any(o => o == addedUser.ItemToSelect.Id) ?? false)
					{
						addedUser.IsSelected = true;
					}
					AllUsersToSelect.Add(addedUser);
					// The handler is attached after IsSelected is restored, so restoring does not
					// start loads; later toggles on an item reload interventions.
					addedUser.PropertyChanged += AddedUser_PropertyChanged;
				}
				AvailableUsers = new ObservableCollection<AppUserToList>(result.Data.Items);
				
				// Users without read-all rights are limited to themselves, both in the single-user
				// filter and as a checked entry in the checklist.
				if (!(CanUserConsultAllInterventions))
				{
					if (_accountStore.CurrentUser is not null)
					{
						SelectedUser = AvailableUsers.FirstOrDefault(u => u.Id == _accountStore.CurrentUser?.Id);
						ModelBaseToSelect<AppUserToList>? targetUser = AllUsersToSelect.FirstOrDefault(o => o.ItemToSelect == SelectedUser);
						if (targetUser is not null)
						{
							targetUser.IsSelected = true;
						}
					}
				}
				else
				{
					// On restaure l'état de l'utilisateur courant si un autre utilisateur avait été sélectionné précédemment
					int? savedSelectedUserId = SelectedUser?.Id;
					// Re-resolves the previous selection by Id in the new list, so SelectedUser
					// refers to an item of AvailableUsers. A user no longer returned becomes null.
					if (savedSelectedUserId != null)
					{
						SelectedUser = AvailableUsers.FirstOrDefault(u => u.Id == savedSelectedUserId.Value);
					}
					else
					{
						SelectedUser = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// async void is required by the event signature. LoadPlannedInterventionsAsync catches its own
	/// exceptions, so none escape here.
	/// </summary>
	private async void AddedUser_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		await LoadPlannedInterventionsAsync();
	}

	[RelayCommand]
	private async Task LoadPlannedInterventionsAsync()
	{
		try
		{
			// IsBusy is cleared in the finally block on every path, including exceptions.
			IsBusy = true;
			Status = "Chargement des interventions...";

			// The range is widened to whole Monday–Sunday weeks. For example, Wed 15 Jan 2025 to
			// Fri 31 Jan 2025 gives Mon 13 Jan to Sun 2 Feb.
			DateOnly start = GetFirstDayOfPlan();
			DateOnly end = GetLastDayOfPlan();

			// PageSize null asks for every match. UsersIds holds the checked technicians and is an
			// empty list when none are checked.
			InterventionToPlanSearchRequest request = new()
			{
				PageSize = null, // Pas de limite, on charge tout pour avoir le planning complet
				CompanyId = _accountStore.CurrentCompanyId,
				ClientId = _accountStore.CurrentClientId,
				CodePostal = FilterCodePostal,
				InterventionsTerminees = FilterInterventionsTerminees,
				InterventionsNonTerminees = FilterInterventionsNonTerminees,
				UsersIds = AllUsersToSelect.Where(o => o.IsSelected && o.ItemToSelect != null).Select(o => o.ItemToSelect.Id).ToList(),
				IsActive = true,
				IsPlaned = true,
				StartDate = start,
				EndDate = end
			};

			var result = await _service.InterventionsToPlan_Search(request, default);
			// Settings are saved after the call whatever the result, persisting the filters and
			// checklist that were just used.
			SaveSettings();

			if (result.IsSuccess)
			{
				List<BInterventionToPlan> interventions = [];
				if (result.Data?.Items != null)
				{
					interventions.AddRange(result.Data.Items);
				}
				foreach (BInterventionToPlan intervention in interventions)
				{
					if (intervention.Site is not null)
					{
						// Client and site colours are derived from their postal codes with the
						// departments configuration. Interventions without a Site are left
						// uncoloured.
						intervention.HexColorClient = CodePostalHelper.GetCodePostalColor(intervention.Site.CodePostalClient, _accountStore.DepartementsConfiguration);
						intervention.HexColorSite = CodePostalHelper.GetCodePostalColor(intervention.Site.Site_CodePostal, _accountStore.DepartementsConfiguration);
					}
				}
				// The cache is replaced as a whole, so RefreshPlanning never mixes interventions
				// from two ranges.
				_allPlannedInterventions = interventions;

				// Chargement des observations planning
				var planningObservations = await _service.PlanningObservations_Search(new PlanningObservationSearchRequest()
				{
					CompanyId = _accountStore.CurrentCompanyId ?? 0,
					StartDate = start,
					EndDate = end
				}, default);
				// Observations are replaced only on success; if this call fails, those of the
				// previous range remain.
				if (planningObservations.IsSuccess)
				{
					_allPlanningObservations = planningObservations.Data?.Observations;
				}

				RefreshPlanning();
			}
			else
			{
				// On failure the cached interventions and the display are left as they were, and
				// the error is shown.
				Status = result.ErrorMessage ?? "Une erreur est survenue lors du chargement des données.";
				NotifyError(Status);
			}
		}
		catch (Exception ex)
		{
			// The exception is logged and reported but not rethrown, which also keeps the async
			// void caller from crashing.
			_logger.Error(ex, "Erreur dans LoadDataAsync");
			NotifyError("Erreur lors du chargement des interventions.");

		}
		finally
		{
			IsBusy = false;
		}
	}

	private void RefreshPlanning()
	{
		// An unset or inverted range rebuilds nothing and leaves the current display in place.
		if (FilterStartDate == default || FilterEndDate == default || FilterStartDate > FilterEndDate) return;
		SaveSettings();

		var filtered = _allPlannedInterventions.AsEnumerable();
		if (SelectedUser != null)
		{
			// Keeps interventions that list the selected user among their SelectedUsers, matched
			// by Id.
			filtered = filtered.Where(i => i.SelectedUsers != null && i.SelectedUsers.Any(u => u.Id == SelectedUser.Id));
		}
		if (!string.IsNullOrWhiteSpace(PlanningSearchTerm))
		{
			// An intervention stays if any one of the four text fields contains the term, ignoring
			// case.
			filtered = filtered.Where(i =>
				(i.Site?.Nom_Site != null      && i.Site.Nom_Site.Contains(PlanningSearchTerm,      System.StringComparison.OrdinalIgnoreCase)) ||
				(i.Site?.NomClient != null     && i.Site.NomClient.Contains(PlanningSearchTerm,     System.StringComparison.OrdinalIgnoreCase)) ||
				(i.Observations != null        && i.Observations.Contains(PlanningSearchTerm,       System.StringComparison.OrdinalIgnoreCase)) ||
				(i.A_Faire != null             && i.A_Faire.Contains(PlanningSearchTerm,            System.StringComparison.OrdinalIgnoreCase)));
		}
		var list = filtered.ToList();

		if (IsPlannerView)
		{
			var months = new List<PlannerMonthViewModel>();
			// Walks month by month from the start month to the end month inclusive; a 1 Jan–31 Dec
			// range yields 12 months.
			var currentMonth = new DateTime(FilterStartDate.Year, FilterStartDate.Month, 1);
			var lastMonth = new DateTime(FilterEndDate.Year, FilterEndDate.Month, 1);

			while (currentMonth <= lastMonth)
			{
				string monthName = currentMonth.ToString("MMMM yyyy", new System.Globalization.CultureInfo("fr-FR"));
				if (!string.IsNullOrEmpty(monthName))
				{
					// The French month name is capitalised, so "janvier 2025" becomes "Janvier
					// 2025".
					monthName = char.ToUpper(monthName[0]) + monthName.Substring(1);
				}

				DateOnly firstDayOfMonth = DateOnly.FromDateTime(currentMonth);
				DateOnly lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);

				// The grid starts on the Monday on or before the 1st and always has 42 cells. For
				// January 2025 it runs from Mon 30 Dec 2024 to Sun 9 Feb 2025.
				DateOnly firstMonday = firstDayOfMonth;
				while (firstMonday.DayOfWeek != DayOfWeek.Monday)
				{
					firstMonday = firstMonday.AddDays(-1);
				}

				var days = new List<PlannerDayViewModel>();
				DateOnly currentDay = firstMonday;
				
				// 6 weeks max for a month display
				for (int w = 0; w < 6; w++)
				{
					for (int d = 0; d < 7; d++)
					{
						string dayNumberShort = currentDay.ToString("ddd", new System.Globalization.CultureInfo("fr-FR"));
						bool isCurrentMonth = (currentDay.Month == firstDayOfMonth.Month && currentDay.Year == firstDayOfMonth.Year);

						PlanningObservationToList? obs = _allPlanningObservations?.FirstOrDefault(o => o.DateObservation.HasValue && o.DateObservation.Value == currentDay);
						// Cells outside the month get day number 0 and isCurrentMonth false. The
						// observation is matched on the exact date, and the first match wins.
						days.Add(new PlannerDayViewModel(currentDay, isCurrentMonth ? currentDay.Day : 0, isCurrentMonth, dayNumberShort, obs));
						
						currentDay = currentDay.AddDays(1);
					}
				}

				// Keeps interventions whose planned span overlaps the month, sorted by start so
				// that the lane packing below fills from the left.
				var monthInterventions = list.Where(i => i.Date_Planifiee_Debut.HasValue && i.Date_Planifiee_Fin.HasValue &&
					i.Date_Planifiee_Debut.Value <= lastDayOfMonth &&
					i.Date_Planifiee_Fin.Value >= firstDayOfMonth)
					.OrderBy(i => i.Date_Planifiee_Debut).ToList();

				var rows = new List<bool[]>();
				var interventionVms = new ObservableCollection<PlannerInterventionViewModel>();

				foreach (var inter in monthInterventions)
				{
					if (!inter.Date_Planifiee_Debut.HasValue || !inter.Date_Planifiee_Fin.HasValue) continue;

					// The span is clipped to the month, so only in-month cells match and the
					// matching indices are contiguous.
					var iStart = inter.Date_Planifiee_Debut.Value < firstDayOfMonth ? firstDayOfMonth : inter.Date_Planifiee_Debut.Value;
					var iEnd = inter.Date_Planifiee_Fin.Value > lastDayOfMonth ? lastDayOfMonth : inter.Date_Planifiee_Fin.Value;

					var daysIndices = new List<int>();
					// Maps the clipped span to grid cells. For a 30 Jan–3 Feb intervention in
					// January 2025, the cells are 31 and 32, so startIndex is 31, the span is 2
					// and endsAfter is true.
					for (int i = 0; i < days.Count; i++)
					{
						if (days[i].Date.HasValue && days[i].Date.Value >= iStart && days[i].Date.Value <= iEnd)
							daysIndices.Add(i);
					}

					if (daysIndices.Count == 0) continue;

					int startIndex = daysIndices[0];
					int spanDays = daysIndices.Count;
					bool startsBefore = inter.Date_Planifiee_Debut.Value < firstDayOfMonth;
					bool endsAfter = inter.Date_Planifiee_Fin.Value > lastDayOfMonth;

					// First-fit lane packing: the intervention takes the lowest row whose cells
					// across its span are all free, and a new row is added when every existing row
					// is busy. For example, 1–3 Jan takes row 0, 2–4 Jan row 1 and 4–5 Jan row 0.
					int level = 0;
					while (true)
					{
						if (level >= rows.Count) rows.Add(new bool[days.Count]);

						bool overlap = false;
						for (int i = startIndex; i < startIndex + spanDays; i++)
						{
							if (rows[level][i])
							{
								overlap = true;
								break;
							}
						}

						if (!overlap)
						{
							for (int i = startIndex; i < startIndex + spanDays; i++)
								rows[level][i] = true;
							break;
						}
						level++;
					}

					interventionVms.Add(new PlannerInterventionViewModel(inter, startIndex, spanDays, level, startsBefore, endsAfter));
				}

				// Reports at least one lane, so a month with no interventions still gets a row
				// height.
				int maxLevel = rows.Count > 0 ? rows.Count : 1;
				months.Add(new PlannerMonthViewModel(monthName, currentMonth, days, interventionVms, maxLevel));

				currentMonth = currentMonth.AddMonths(1);
			}

			// Only one layout is filled at a time; the week list is emptied so that the view shows
			// just the planner.
			PlannerMonths = new ObservableCollection<PlannerMonthViewModel>(months);
			PlannedWeeks = new ObservableCollection<PlannedWeekViewModel>();
			return;
		}

		var start = GetFirstDayOfPlan();
		// The end is not widened here, but the loop still adds the whole week containing
		// FilterEndDate, giving the same weeks as GetLastDayOfPlan.
		var end = DateOnly.FromDateTime(FilterEndDate);

		var weeks = new List<CalendarWeek>();
		var currentWeekStart = start;
		while (currentWeekStart <= end)
		{
			weeks.Add(new CalendarWeek(currentWeekStart, currentWeekStart.AddDays(6)));
			currentWeekStart = currentWeekStart.AddDays(7);
		}

		var plannedWeeksList = new List<PlannedWeekViewModel>();

		foreach (var week in weeks)
		{
			// An intervention overlapping several weeks appears in each of them.
			var weekInterventions = list
				.Where(i => i.Date_Planifiee_Debut.HasValue && i.Date_Planifiee_Fin.HasValue &&
					i.Date_Planifiee_Debut <= week.EndDate &&
					i.Date_Planifiee_Fin >= week.StartDate)
				.OrderBy(i => i.Date_Planifiee_Debut)
				.ToList();

			// The full observation list is passed to each week, together with the weekend flags
			// read at build time.
			plannedWeeksList.Add(new PlannedWeekViewModel(
				week,
				new ObservableCollection<BInterventionToPlan>(weekInterventions),
				_allPlanningObservations,
				IsSaturdayVisible,
				IsSundayVisible));
		}

		PlannedWeeks = new ObservableCollection<PlannedWeekViewModel>(plannedWeeksList);
		PlannerMonths = new ObservableCollection<PlannerMonthViewModel>();
	}




	/// <summary>
	/// Steps back to the Monday on or before FilterStartDate, at most six days; a Monday is
	/// returned unchanged.
	/// </summary>
	private DateOnly GetFirstDayOfPlan()
	{
		var start = DateOnly.FromDateTime(FilterStartDate);
		while (start.DayOfWeek != DayOfWeek.Monday)
		{
			start = start.AddDays(-1);
		}
		return start;
	}

	/// <summary>
	/// Steps whole weeks from the first Monday until passing FilterEndDate, returning the Sunday
	/// that ends the week containing it.
	/// </summary>
	private DateOnly GetLastDayOfPlan()
	{
		var end = DateOnly.FromDateTime(FilterEndDate);
		var currentWeekStart = GetFirstDayOfPlan();
		DateOnly lastSunday = currentWeekStart;
		while (currentWeekStart <= end)
		{
			lastSunday = currentWeekStart.AddDays(6);
			currentWeekStart = currentWeekStart.AddDays(7);
		}
		return lastSunday;
	}


	public void SaveSettings()
	{
		// Persists the checked technician ids, or null when there is no checklist, under the same
		// key used by InitializeDefaultState.
		CurrentSettings.SelectedUsersIds = AllUsersToSelect?.Where(o => o.IsSelected)?.Select(o => o.ItemToSelect.Id)?.ToList();
		_settingsService.Save(this.GetType().Name, CurrentSettings);
	}

	partial void OnDragDropStatusChanged(string value)
	{
		OnPropertyChanged(nameof(HasDragDropStatus));
	}
	/// <summary>
	/// Runs before the two-argument hook: it re-filters the current cache first.
	/// </summary>
	partial void OnSelectedUserChanged(AppUserToList? value)
	{
		RefreshPlanning();
		LastSelectedUser = value;
	}

	partial void OnSelectedUserChanged(AppUserToList? oldValue, AppUserToList? newValue)
	{
		OnPropertyChanged(nameof(PlanningViewTitle));
		// The task is not awaited, so the setter returns while the reload runs. Errors are handled
		// inside the method.
		LoadPlannedInterventionsAsync();
	}

	[RelayCommand]
	private async Task EditPlanningObservationAsync(PlannedDayViewModel? day)
	{
		if (day is null)
			return;

		BPlanningObservationToEdit editModele;
		// An existing observation is opened by Id alone. Otherwise a new one is prepared for the
		// current company and the clicked date.
		if (day.PlanningObservation is not null)
		{
			// Modification
			editModele = new BPlanningObservationToEdit()
			{
				Id = day.PlanningObservation.Id,
			};
		}
		else
		{
			// Création
			editModele = new()
			{
				CompanyId = _accountStore.CurrentCompanyId,
				DateObservation = day.Date
			};
		}
		await EditPlanningObservationCoreAsync(editModele);	
	}

	[RelayCommand]
	private async Task EditPlanningObservationPlannerAsync(PlannerDayViewModel day)
	{
		// Planner-grid counterpart of EditPlanningObservationAsync, for PlannerDayViewModel cells;
		// a null day does nothing.
		if (day is not null)
		{
			BPlanningObservationToEdit editModele;
			if (day.PlanningObservation is not null)
			{
				// Modification
				editModele = new BPlanningObservationToEdit()
				{
					Id = day.PlanningObservation.Id,
				};
			}
			else
			{
				// Création
				editModele = new()
				{
					CompanyId = _accountStore.CurrentCompanyId,
					DateObservation = day.Date
				};
			}
			await EditPlanningObservationCoreAsync(editModele);
		}
	}

	[RelayCommand]
	private async Task EditPlanningObservationCoreAsync(BPlanningObservationToEdit planningObservation)
	{
		// The editor is created through the application's service provider with the model as an
		// argument, then shown as a dialog.
		PlanningObservationEditViewModel editor = ActivatorUtilities.CreateInstance<PlanningObservationEditViewModel>(App.CurrentApp.Services, planningObservation);
		BPlanningObservationToEdit? planningObservationResult = await UI.OpenWindowDialogAsync<PlanningObservationEditView, BPlanningObservationToEdit>(editor);
		// Only a returned result carrying an Id updates the cache; a cancelled or unsaved dialog
		// changes nothing.
		if (planningObservationResult is not null && planningObservationResult.Id != null)
		{
			if (_allPlanningObservations == null)
				_allPlanningObservations = new List<PlanningObservationToList>();

			// Replaces by Id so that an edit does not leave a duplicate, then rebuilds locally
			// without a server reload.
			var existing = _allPlanningObservations.FirstOrDefault(o => o.Id == planningObservationResult.Id);
			if (existing != null)
				_allPlanningObservations.Remove(existing);

			_allPlanningObservations.Add(planningObservationResult.ToList());

			RefreshPlanning();
		}
	}


	/// <summary>
	/// Enables the edit command only for interventions that have an Id.
	/// </summary>
	private bool CanEditIntervention(BInterventionToPlan? intervention)
	{
		return intervention?.Id != null;
	}

	#region Modification / Suppression

	[RelayCommand(CanExecute = nameof(CanEditIntervention))]
	private void EditIntervention(BInterventionToPlan? intervention)
	{
		if (intervention == null || intervention.Id == null)
			return;

		BInterventionToEdit? edit = new()
		{
			Id = intervention.Id.Value
		};

		InterventionEditViewModel editor = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, edit);
		// The editor opens as a non-modal window. On close, an EntityChangedMessage is broadcast
		// for any listeners of intervention changes.
		UI.OpenWindow<InterventionEditView, object>(editor, onClosed: () =>
		{
			WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToEdit>());
		});
	}

	#endregion Modification / Suppression

	[RelayCommand]
	private async Task DisplayCartoAllAsync()
	{
		// Takes the sites of every cached intervention, including null entries for interventions
		// without a Site.
		List<SiteToList?> sites = _allPlannedInterventions?.Select(o => o.Site).ToList() ?? [];
		InterventionsCartoListViewModel vm = ActivatorUtilities.CreateInstance<InterventionsCartoListViewModel>(App.CurrentApp.Services, sites);
		await UI.ShowDialogAsync<InterventionsCartoListView, SiteToList?>(vm);
	}

	[RelayCommand]
	private async Task DisplayCartoDayAsync(DateOnly date)
	{
		// Keeps interventions whose planned span covers the date. Those missing either date are
		// excluded because comparisons with null are false.
		List<SiteToList?> sites = _allPlannedInterventions?.Where(o => o.Date_Planifiee_Debut <= date && o.Date_Planifiee_Fin >= date).Select(o => o.Site).ToList() ?? [];
		InterventionsCartoListViewModel vm = ActivatorUtilities.CreateInstance<InterventionsCartoListViewModel>(App.CurrentApp.Services, sites);
		await UI.ShowDialogAsync<InterventionsCartoListView, SiteToList?>(vm);
	}
}
