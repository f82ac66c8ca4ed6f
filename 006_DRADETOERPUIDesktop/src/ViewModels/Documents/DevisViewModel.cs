/*
 * Hosts the quotes screen as a tab container: the list and commands view models come in through
 * the constructor, are placed in Tabs in that order, and the first one starts selected.
 * RefreshContent re-runs the search of whichever tab is active.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class DevisViewModel : ERPViewModelBase
    {
        [ObservableProperty]
        private ViewModelBase _selectedTab;
        public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry("FileDocumentOutline", true);
        public static readonly string ViewTitle = "Devis";
        public static readonly string ViewSubtitle = "Gestion des devis";
        [ObservableProperty]
        private ObservableCollection<ViewModelBase> _tabs = [];

        public DevisViewModel(IAppLogger<DevisViewModel> logger, ErpUIService uiService,
            DevisListViewModel devisListViewModel, DevisCommandsViewModel devisCommandsViewModel) 
            : base(logger, uiService)
        {
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "FileDocumentOutline";

            // Tab order matters: index 0 (the list) becomes the initial selection below.
            Tabs =
            [
                devisListViewModel, 
                devisCommandsViewModel
            ];

            // Tabs was just filled with two items, so First() cannot throw here.
            SelectedTab = Tabs.First();
        }

        public void RefreshContent()
        {
            // Any other SelectedTab type, or null, is ignored. Execute(null) starts the search
            // command without waiting for it.
            if (SelectedTab is DevisListViewModel devisVM)
            {
                devisVM.SearchCommand.Execute(null);
            }
            else if (SelectedTab is DevisCommandsViewModel cmd)
            {
                cmd.SearchCommand.Execute(null);
            }
        }
    }
}
