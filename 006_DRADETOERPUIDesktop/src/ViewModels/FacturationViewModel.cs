/*
 * Billing screen view model that hosts three list tabs, for invoices, payments and accounting
 * exports, all received through the constructor. The first tab is selected at start.
 * RefreshContent reruns the search only on the tab currently shown. SetFacturesListFilters
 * forwards filters to the invoice list tab wherever it sits in the collection. The static title,
 * subtitle and geometry describe the view without needing an instance.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class FacturationViewModel : ERPViewModelBase
    {
        /// <summary>
        /// Expression-bodied, so the geometry is looked up again on every read.
        /// </summary>
        public static Geometry? ViewGeometry => ApplicationExtensions.GetGeometry("FileDocumentOutline", true);
        public static readonly string ViewTitle = "Facturation";
        public static readonly string ViewSubtitle = "Gestion des factures, avoirs et règlements";

        [ObservableProperty]
        private ObservableCollection<Fenvanex.Framework.Net.UI.Core.ViewModels.ViewModelBase> _tabs = [];

        [ObservableProperty]
        private Fenvanex.Framework.Net.UI.Core.ViewModels.ViewModelBase _selectedTab;

        public FacturationViewModel(IAppLogger<FacturationViewModel> logger,
                                    ErpUIService uiService,
                                    FactureListViewModel factureListViewModel,
                                    ReglementListViewModel reglementListViewModel,
                                    ExportComptaListViewModel exportComptaListViewModel) : base(logger, uiService)
        {
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "FileDocumentOutline";

            // This order sets the tab order, so Tabs.First() selects the invoice list.
            Tabs = [factureListViewModel, reglementListViewModel, exportComptaListViewModel];
            SelectedTab = Tabs.First();
        }

        public void RefreshContent()
        {
            // Any tab of another type matches none of the branches, and nothing is refreshed.
            if (SelectedTab is FactureListViewModel factureListViewModel)
            {
                factureListViewModel.SearchCommand.Execute(null);
            }
            else if (SelectedTab is ReglementListViewModel reglementListViewModel)
            {
                reglementListViewModel.SearchCommand.Execute(null);
            }
            else if (SelectedTab is ExportComptaListViewModel exportComptaListViewModel)
            {
                exportComptaListViewModel.SearchCommand.Execute(null);
            }
        }

        public void SetFacturesListFilters(FactureListViewModel.FacturesListFiltersToSelect filters)
        {
            // Found by type rather than by position, so reordering the tabs does not break it. If
            // no invoice list tab is present, the filters are dropped silently.
            FactureListViewModel? facturesListViewModel = (FactureListViewModel?)Tabs.FirstOrDefault(o => o is FactureListViewModel);
            if (facturesListViewModel != null)
            {
                facturesListViewModel.SetFilters(filters);
            }
        }
    }
}
