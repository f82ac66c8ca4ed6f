using System;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Model.DTO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRADETO.ERP.UI.Shared.Model;
using Fenvanex.Framework.Net.UI.WPF.Controls.DateRangePicker;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading.Tasks;
using DRADETO.ERP.UI.Desktop.Views;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    partial class InterventionPlanningViewModel : ERPViewModelBase<InterventionPlanningViewSettings>, IDropTarget, IDragSource
    {

        [RelayCommand]
        async Task DisplayCartoAllAsync()
        {
            // Every loaded planned intervention contributes its site, so a site planned several
            // times appears once per intervention and a missing site adds a null entry.
            List<SiteToList?> siteList = _allPlannedInterventions.Select(o => o.Site).ToList();

            InterventionsCartoListViewModel cartoListViewModel = ActivatorUtilities.CreateInstance<InterventionsCartoListViewModel>(App.CurrentApp.Services, siteList);
            await UI.ShowDialogAsync<InterventionsCartoListView, SiteToList?>(cartoListViewModel);
        }

        [RelayCommand]
        async Task DisplayCartoDayAsync(DateOnly date)
        {
            // An intervention belongs to the day when its planned start is on or before the date
            // and its planned end on or after it; one with either bound null is never shown.
            // Example: start Monday, end Wednesday, date Tuesday gives a match.
            List<SiteToList?> siteList = _allPlannedInterventions.Where(o => o.Date_Planifiee_Debut is not null && o.Date_Planifiee_Debut <= date && o.Date_Planifiee_Fin is not null && o.Date_Planifiee_Fin >= date).Select(o => o.Site).ToList();

            InterventionsCartoListViewModel cartoListViewModel = ActivatorUtilities.CreateInstance<InterventionsCartoListViewModel>(App.CurrentApp.Services, siteList);
            await UI.ShowDialogAsync<InterventionsCartoListView, SiteToList?>(cartoListViewModel);
        }

        /// <summary>
        /// The column and direction are not used here; the reload reads its sort from
        /// Control.SortedProperty, so that must be set before this is called.
        /// </summary>
        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            LoadUnplannedInterventionsCommand.Execute(null);
        }

        #region Collection

        [ObservableProperty]
        [NotNull]
        ObservableCollection<PlannedWeekViewModel>? _plannedWeeks;

        [ObservableProperty]
        [NotNull]
        string? _dragDropStatus;

        partial void OnDragDropStatusChanged(string value)
        {
            OnPropertyChanged(nameof(HasDragDropStatus));
        }

        [ObservableProperty]
        [NotNull]
        ObservableCollection<AppUserToList>? _availableUsers;

        [ObservableProperty]
        ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect;

        #endregion

        #region Selected

        [ObservableProperty]
        AppUserToList? _selectedUser;

        /// <summary>
        /// The planning is refreshed before LastSelectedUser changes, so the refresh still sees the
        /// previous user there; clearing the selection also records null.
        /// </summary>
        partial void OnSelectedUserChanged(AppUserToList? value)
        {
            RefreshPlanning();
            LastSelectedUser = value;
        }

        [ObservableProperty]
        AppUserToList? _lastSelectedUser;

        #endregion

        #region Unplanned Intervention

        [ObservableProperty]
        [NotNull]
        ObservableCollection<BInterventionToPlan>? _unplannedInterventions;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsInterventionViewLine))]
        [NotifyPropertyChangedFor(nameof(IsInterventionViewCard))]
        InterventionPlanningViewSettings.UnplannedInterventionViewMode interventionViewMode;

        #endregion

        #region Site to plan

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsSiteViewLine))]
        [NotifyPropertyChangedFor(nameof(IsSiteViewCard))]
        InterventionPlanningViewSettings.SiteToPlanViewMode siteViewMode;

        #endregion

        #region Basket

        [ObservableProperty]
        [NotNull]
        ObservableCollection<SiteToList>? _siteBasketItems;

        [ObservableProperty]
        [NotNull]
        string? _planningViewMode;

        /// <summary>
        /// The Is...View flags and the title depend on this string, so they are raised first. The
        /// range kind is set before RefreshPlanning so the refresh uses the new week or month
        /// range; any other mode leaves the range kind unchanged.
        /// </summary>
        partial void OnPlanningViewModeChanged(string value)
        {
            OnPropertyChanged(nameof(IsMonthView));
            OnPropertyChanged(nameof(IsWeekView));
            OnPropertyChanged(nameof(PlanningViewTitle));

            if (IsWeekView)
                ViewKindOfRange = DateRangeKind.CurrentWeek;
            else if (IsMonthView)
                ViewKindOfRange = DateRangeKind.CurrentMonth;

            RefreshPlanning();
        }

        [ObservableProperty]
        DateRangeKind viewKindOfRange;

        [ObservableProperty]
        [NotNull]
        string? _basketViewMode;

        partial void OnBasketViewModeChanged(string value)
        {
            OnPropertyChanged(nameof(IsInterventionView));
            OnPropertyChanged(nameof(IsSiteView));
            OnPropertyChanged(nameof(BasketTitle));
        }

        [ObservableProperty]
        bool isBusyForUnplannedInterventions;

        #endregion
    }
}
