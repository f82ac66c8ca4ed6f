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

        // Autre version des commandes (services REST d'une autre application) : hors build, la version construite est dans InterventionPlanningViewModel.cs
#if OTHER_VERSION
        #region Commands

        [RelayCommand]
        async Task LoadDataAsync()
        {
            // The map dialogs below pass these lists as they are, so a planned intervention
            // without a site adds a null entry and one site visited on several days appears
            // several times.
            Dictionary<string, List<AppUserToList>?> dic = new()
            {
                { nameof(AvailableUsers), await AppUserRestService.GetAllSalesman() }
            };

            await LoadContextAndDetailsAsync<InterventionPlanningContext>(GetDetailDataAsync, refreshData: dic);
        }

        [RelayCommand]
        async Task LoadPlannedInterventionsAsync()
        {
            // The cached planning root is reset before loading so nothing built for the previous
            // range or user is reused.
            _isBusy = true;

            // Reset
            _refRootPlanning = null;

            try
            {
                await CheckImportSetting();

                Dictionary<DateOnly, List<BInterventionToPlan>> plannedInterventionGroupedByDate;

                TimeSpan ts;

                // Only the time of day is logged, so readings taken across midnight cannot be
                // compared by subtraction.
                ts = DateTime.Now.TimeOfDay;
                _Ln.InfoLog($"1/2 -  [{InstanceId}] Debut {ts.TotalMilliseconds} ms");

                // Month view groups by each planned start day; week view groups by the first day
                // of the start's week, so a Monday and a Thursday of one week share a key. The
                // cast assumes InRange drops interventions without a start date, otherwise it
                // throws.
                if (IsMonthView)
                {
                    plannedInterventionGroupedByDate = _allPlannedInterventions
                        .InRange(_StartDate, _EndDate)
                        .OrderByDateDescending(o => o.Date_Planifiee_Debut)
                        .GroupBy(o => (DateOnly)o.Date_Planifiee_Debut!)
                        .ToDictionary(grp => grp.Key, grp => grp.ToList());
                }
                else if (IsWeekView)
                {
                    plannedInterventionGroupedByDate = _allPlannedInterventions
                        .InRange(_StartDate, _EndDate)
                        .OrderByDateDescending(o => o.Date_Planifiee_Debut)
                        .GroupBy(o => FirstDayOfWeek((DateOnly)o.Date_Planifiee_Debut!))
                        .ToDictionary(grp => grp.Key, grp => grp.ToList());
                }
                else
                {
                    //Undefined view
                    plannedInterventionGroupedByDate = _allPlannedInterventions
                        .InRange(_StartDate, _EndDate)
                        .OrderByDateDescending(o => o.Date_Planifiee_Debut)
                        .GroupBy(o => (DateOnly)o.Date_Planifiee_Debut!)
                        .ToDictionary(grp => grp.Key, grp => grp.ToList());
                }


                ts = DateTime.Now.TimeOfDay;
                _Ln.InfoLog($"2/3 -  [{InstanceId}] Fin {ts.TotalMilliseconds} ms");

                ts = DateTime.Now.TimeOfDay;
                _Ln.InfoLog($"3/3 -  [{InstanceId}] Message {ts.TotalMilliseconds} ms");
            }
            catch (Exception ex)
            {
                _Ln.Error(ex, "Error loading");
                throw;
            }
            finally
            {
                _isBusy = false;
                SetTitle();

                //  Save view
                var x = this.SaveViewAsync();

                LoadSiteBasketItemsCommand.Execute(null);
            }
        }

        [RelayCommand]
        async Task LoadUnplannedInterventionsAsync()
        {
            IsBusyForUnplannedInterventions = true;
            try
            {
                // Paging and sort come from Control; every row carries the full match count in
                // RowCounter, so the first row gives the count, and an empty page gives zero.
                var datasource = await InterventionRestService.GetUnplannedInterventions(Control.PageIndex, Control.PageSize, Control.SortedProperty);
                // When the service returns null the previous list and counts stay as they were.
                if (datasource is not null)
                {
                    Control.CountFiltered = datasource.FirstOrDefault()?.RowCounter ?? 0;
                    Control.CountTotal = Control.CountFiltered;

                    UnplannedInterventions = datasource is not null ? datasource.ToObservableCollection() : new();
                }
            }
            catch (Exception ex)
            {
                _Ln.Error(ex, "Error loading");
                throw;
            }
            finally
            {
                IsBusyForUnplannedInterventions = false;
                SetTitle();
            }
        }

        [RelayCommand]
        void PlanNew()
        {
            TrySettingPlanningSitesAndDates(null);
        }

        [RelayCommand]
        void PlanIntervention(BInterventionToPlan? intervention)
        {
            TrySettingPlanningSitesAndDates(intervention);
        }

        [RelayCommand]
        async Task QuickMarkAsCompletedAsync(BInterventionToPlan? intervention)
        {
            try
            {
                // Rights are checked before any request so a user without update rights on
                // interventions sends nothing.
                if (ULicence.HasRightBitFor(AGenericTableEnum.Interventions, EnumCUD.Update) == false)
                {
                    WarningBox("Désolé, vous n'avez pas les droits requis pour réaliser cette opération");
                    return;
                }


                // The item is keyed by site, project intervention and intervention number;
                // BooleanValue true is what marks it completed. A null intervention is not guarded
                // here and fails inside the try, which shows the error box.
                List<BGenericListAndToSrv> selectedItems = new List<BGenericListAndToSrv>();
                selectedItems.Add(new BGenericListAndToSrv()
                {
                    CodeList = AGenericTableEnum.Interventions.ToText(),
                    ReferenceValue = intervention.Site.MainFolder.MainStorageFolderName,
                    PrimaryKey = intervention.Site.IdSite.ToInt(),
                    SecondaryKey = intervention.IdprojetIntervention.ToInt(),
                    ThirdKey = intervention.InterventionNum.ToInt(),
                    BooleanValue = true
                }) ;

                await GenericRestService.UpdateIsFromGenericTableList(selectedItems);

                StatusBarUpdate($"Intervention n°  {intervention?.InterventionNum} marquée comme terminée");
            }
            catch (Exception e)
            {
                ErrorBox($"Erreur :{e.Message}");
            }
            finally
            {
                LoadUnplannedInterventionsCommand.Execute(null);
            }
        }

        [RelayCommand]
        async Task EditPlanningObservationAsync(PlannedDayViewModel? plannedDayViewModel)
        {
            if (plannedDayViewModel is not null)
            {
                var idsite = plannedDayViewModel.IdSite;

                // Without a site on that day there is no observation to open, so the user is
                // warned and no request is made.
                if (idsite.IsStringEmptyOrWhiteSpace())
                {
                    WarningBox($"Pas d'intervention pour le {plannedDayViewModel.Date}.\nObservation non disponible.");
                    return;
                }

                // Both contexts are loaded before the site so the observation view model gets
                // everything it needs at construction.
                var intercontext = await InterventionRestService.GetContext();
                var sitecontext = await SiteRestService.GetContext();

                SiteToEdit? siteToEdit = await SiteRestService.GetByIdToEdit(idsite!.ToLong());

                if (siteToEdit is null)
                {
                    ErrorBox("Site non trouvé");
                    return;
                }

                var view = new SiteObservationView();
                var vm = new SiteObservationViewModel(siteToEdit, intercontext, sitecontext);
                view.DataContext = vm;

                // The data is loaded before the window is shown, so the dialog opens with its
                // content already filled.
                await vm.LoadDataAsync();

                // The dialog opens only if the view is already hosted in a window; otherwise
                // nothing is shown.
                var dialog = System.Windows.Window.GetWindow(view);

                if (dialog != null)
                    dialog.ShowDialog();
            }
        }

        [RelayCommand]
        async Task LoadSiteBasketItemsAsync()
        {
            // Only the sites with no visit date stay in the basket; already visited sites are
            // filtered out on the client.
            _isBusy = true;

            var lst = await InterventionRestService.GetSiteForPlanning();
            if (lst is not null)
                SiteBasketItems = lst.Where(o => o.Date_Visite is null).ToObservableCollection();
            else
                SiteBasketItems.Clear();

            _isBusy = false;
        }

        [RelayCommand(CanExecute = nameof(CanEditIntervention))]
        void EditIntervention(BInterventionToPlan? intervention)
        {
            TrySettingPlanningSitesAndDates(intervention);
        }

        bool CanEditIntervention(BInterventionToPlan? intervention)
        {
            return intervention.IsValuedAndHasValue();
        }

        [RelayCommand(CanExecute = nameof(CanShowSiteFromIntervention))]
        void ShowSiteFromIntervention(BInterventionToPlan? intervention)
        {
            TrySettingPlanningSitesAndDates(intervention);
        }

        bool CanShowSiteFromIntervention(BInterventionToPlan? intervention)
        {
            return intervention.IsValuedAndHasValue();
        }

        [RelayCommand(CanExecute = nameof(CanShowSiteFromSite))]
        void ShowSiteFromSite(SiteToList? site)
        {
            TrySettingPlanningSitesAndDates(null, site);
        }

        bool CanShowSiteFromSite(SiteToList? site)
        {
            return site.IsValuedAndHasValue();
        }

        [RelayCommand(CanExecute = nameof(CanShowDevis))]
        void ShowDevis(BInterventionToPlan? intervention)
        {
            // CanShowDevis applies the same rule, yet it is checked again here because Execute can
            // be called directly without CanExecute.
            if (string.IsNullOrWhiteSpace(intervention?.NumeroDevis))
            {
                WarningBox("Document non disponible");
                return;
            }

            // The open is not awaited, so the command ends at once and any failure of OpenDevis is
            // not seen here.
            _= OpenDevis(intervention.NumeroDevis,
                        intervention.Site.MainFolder.MainStorageFolderName,
                        intervention.Site.IdSite.ToInt(),
                        intervention.IdprojetIntervention.ToInt());
        }

        bool CanShowDevis(BInterventionToPlan? intervention)
        {
            return intervention is not null && string.IsNullOrWhiteSpace(intervention.NumeroDevis) == false;
        }

        [RelayCommand(CanExecute = nameof(CanOpenCartoFromSite))]
        async Task OpenCartoFromSite(SiteToList? site)
        {
            if (site is not null)
            {
                // The map dialog takes a list, so a single site is wrapped in a one-item list.
                IList<SiteToList> datasource = new List<SiteToList>();

                datasource.Add(site);

                InterventionsCartoListViewModel cartoListViewModel = ActivatorUtilities.CreateInstance<InterventionsCartoListViewModel>(App.CurrentApp.Services, datasource);
                await UI.ShowDialogAsync<InterventionsCartoListView, SiteToList?>(cartoListViewModel); ;
            }
        }

        bool CanOpenCartoFromSite(SiteToList? site)
        {
            return site is not null;
        }

        #endregion
#endif
    }
}
