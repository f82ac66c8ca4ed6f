/*
 * Groups three child view models (sites list, sites map and clients list) as tabs, with the first
 * one selected, and routes outside requests to them. RefreshContent reruns the search only on the
 * tab that is selected. SetSitesListFilters finds the sites list by its type, whichever tab is
 * showing. The children are passed in through the constructor, and Tabs holds them in a fixed
 * order.
 */
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Shared.Model;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class SitesViewModel : ERPViewModelBase
    {
        public static readonly string ViewTitle = "Sites";
        public static readonly string ViewSubtitle = "Liste des sites";
        /// <summary>
        /// Uses the same key that the constructor assigns to IconKey, so the static view icon and
        /// the instance icon match.
        /// </summary>
        public static Geometry? ViewGeometry => ApplicationExtensions.GetGeometry("MapMarkerCheckOutline", true);

        [ObservableProperty]
        ObservableCollection<ViewModelBase> _tabs = [];

        [ObservableProperty]
        ViewModelBase _selectedTab = null!;

        public SitesViewModel(IAppLogger<SitesViewModel> logger,
                              ErpUIService uiService,

                              SitesListViewModel listViewModel,
                              SitesCartoViewModel cartoViewModel,
                              ClientsListViewModel clientsViewModel)
            : base(logger, uiService)
        {
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "MapMarkerCheckOutline";
            Tabs =
            [
                listViewModel,
                cartoViewModel,
                clientsViewModel
            ];
            // Tabs was filled just above, so First() cannot fail here and the sites list starts
            // selected.
            SelectedTab = Tabs.First();
        }

        /// <summary>
        /// Other tabs are left as they were until they are selected and refreshed. If SelectedTab
        /// is none of the three known types, nothing runs.
        /// </summary>
        public void RefreshContent()
        {
            if (SelectedTab is SitesListViewModel listViewModel)
            {
                listViewModel.SearchCommand.Execute(null);
                return;
            }

            if (SelectedTab is SitesCartoViewModel cartoViewModel)
            {
                cartoViewModel.SearchCommand.Execute(null);
                return;
            }

            if (SelectedTab is ClientsListViewModel clientsViewModel)
            {
                clientsViewModel.SearchCommand.Execute(null);
                return;
            }
        }

        /// <summary>
        /// Looks the tab up by type rather than through SelectedTab, so filters reach the list even
        /// when the map or clients tab is showing. If no list tab exists, the call is skipped.
        /// </summary>
        public void SetSitesListFilters(SitesListViewModel.SitesListFiltersToSelect filters)
        {
            SitesListViewModel? listViewModel = Tabs.FirstOrDefault(o => o is SitesListViewModel) as SitesListViewModel;
            listViewModel?.SetFilters(filters);
        }
    }
}
