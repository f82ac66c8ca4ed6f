using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels {
    /// <summary>
    /// ViewModel for the intervention management context, containing multiple tabs.
    /// Allows switching between intervention list and planning views.
    /// </summary>
    internal partial class InterventionsViewModel
        : ERPViewModelBase {

        public static readonly new string ViewTitle = "Interventions";
        public static readonly new string ViewSubtitle = "Planification et suivi des interventions techniques";

        /// <summary>
        /// Returns the shared Geometry resource for visual representation (Tools).
        /// This uses the Fenvanex framework extensions for retrieving geometry resources.
        /// </summary>
        public static Geometry ViewGeometry
            => ApplicationExtensions.GetGeometry("Wrench", true);

        /// <summary>
        /// Collection of viewmodels to display as tabs.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ViewModelBase> _tabs = new ObservableCollection<ViewModelBase>();

        /// <summary>
        /// The currently selected tab.
        /// </summary>
        [ObservableProperty]
        private ViewModelBase _selectedTab;

        /// <summary>
        /// The account store is kept, but the tabs are built only once in the constructor from the
        /// user's rights at that moment.
        /// </summary>
        private ERPAccountStore _accountStore;

        /// <summary>
        /// Initializes the tabbed interventions context.
        /// </summary>
        public InterventionsViewModel(
            IAppLogger<InterventionsViewModel> logger,
            ErpUIService uiService,
            ERPAccountStore accountStore,
            InterventionListViewModel listViewModel,
            InterventionPlanningViewModel interPlanningViewModel,
            InterventionCalendarViewModel interCalendarViewModel) : base(logger, uiService) {

            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "Wrench";

            _accountStore = accountStore;
            // Replaces the field initializer's collection so the tabs always start empty before
            // the permission checks run.
            Tabs = new ObservableCollection<ViewModelBase>();

            // Gestion des onglets en fonction des permissions de l'utilisateur courant.
            if (accountStore.CurrentUser != null
                && accountStore.CurrentUser.HasPermission(AccessRights.Interventions_Read_Personnal)) {
                // The list and planning tabs share one permission, so they appear or are hidden
                // together.
                Tabs.Add(listViewModel);
                Tabs.Add(interPlanningViewModel);
            }

            if (accountStore.CurrentUser != null) {
                // Either of the two read rights (personal or all) is enough to show the calendar
                // tab; without the read-all right the calendar keeps to the user's own planning.
                if (accountStore.CurrentUser.HasPermission(AccessRights.Interventions_Read_Personnal)
                    || accountStore.CurrentUser.HasPermission(AccessRights.Interventions_Read_All)) {
                    Tabs.Add(interCalendarViewModel);
                }
            }

            // On sélectionne le premier onglet ; sans droit sur les interventions, aucun.
            SelectedTab = Tabs.FirstOrDefault();
        }

        /// <summary>
        /// Only the selected tab is refreshed; the others keep their data until they are refreshed
        /// while selected.
        /// </summary>
        public void RefreshContent() {
            if (SelectedTab is InterventionListViewModel ilvm) {
                // The list tab refreshes through its search command, while the planning and
                // calendar tabs use their own RefreshContent.
                ilvm.SearchCommand.Execute(null);
            }
            else if (SelectedTab is InterventionPlanningViewModel ipvm) {
                ipvm.RefreshContent();
            }
            else if (SelectedTab is InterventionCalendarViewModel icvm) {
                icvm.RefreshContent();
            }
        }
    }
}
