/*
 * Groups four injected view models into a tabbed parent view. The constructor sets the parent's
 * title, subtitle and icon key, gives each tab a title and icon key, and fills the tab collection
 * in a fixed order. It then selects the first tab. RefreshContent checks the runtime type of the
 * selected tab and runs that tab's SearchCommand with a null parameter; a selected tab of any
 * other type is left untouched.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class ArticlesStocksViewModel : ERPViewModelBase
{

    #region " Propriétés "

    /// <summary>
    /// Expression-bodied, so the geometry for the "TagOutline" key is looked up through
    /// ApplicationExtensions.GetGeometry each time the property is read.
    /// </summary>
    public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry("TagOutline", true);
    /// <summary>Titre spécifique de la vue de l'article (l'onglet)</summary>
    public static readonly string ViewTitle = "Articles et stocks";

    /// <summary>Sous-titre spécifique de la vue de l'article (l'onglet)</summary>
    public static readonly string ViewSubtitle = "Catalogue d'articles et gestion simplifiée des stocks";

    /// <summary>Icône spécifique de la vue de l'article (l'onglet)</summary>
    public static readonly string ViewIcon = "TagOutline";

    /// <summary>
    /// The toolkit generates a public Tabs property with change notification from this field; the
    /// empty collection is replaced in the constructor.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ViewModelBase> _tabs = [];

    /// <summary>
    /// Generates the notifying SelectedTab property, which stays null until the constructor assigns
    /// the first tab.
    /// </summary>
    [ObservableProperty]
    private ViewModelBase _selectedTab;

    #endregion

    #region " Constructeur "

    /// <summary>
    /// Le constructeur avec injection dépendante
    /// </summary>
    /// <param name="uiService">Le service facilitateur des opérations liées aux objets métiers</param>
    public ArticlesStocksViewModel(
        IAppLogger<ArticlesStocksViewModel> logger,
        ErpUIService uiService,
        ArticlesListViewModel articlesListViewModel,
        ArticleStockStatusViewModel articleStockStatusViewModel,
        StockMovementListViewModel stockMovementListViewModel,
        StockLocationListViewModel stockLocationListViewModel) :
        base(logger, uiService
        )
    {
        #region " Personnalisation des propriétés du ViewModel de référence "

        // 2. Mise à jour de l'identité du ViewModel parent
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = ViewIcon;

        // 3. Mise à jour des ViewModels des onglets
        articlesListViewModel.Title = "Catalogue articles";
        articlesListViewModel.IconKey = "TagOutline";

        articleStockStatusViewModel.Title = "État des stocks";
        articleStockStatusViewModel.IconKey = "PackageVariant";

        stockMovementListViewModel.Title = "Mouvements & Réceptions";
        stockMovementListViewModel.IconKey = "TransitConnection";

        stockLocationListViewModel.Title = "Lieux de stockage";
        stockLocationListViewModel.IconKey = "Domain";

        #endregion

        #region " Initialisation de la collection d'onglets d'articles gérés par le UC (l'ordre compte) "

        // Assigning through the generated property raises change notification. With this order,
        // First() on the next line returns articleStockStatusViewModel, so the stock status tab
        // opens by default.
        this.Tabs =
        [
            articleStockStatusViewModel,
            stockMovementListViewModel,
            stockLocationListViewModel,
            articlesListViewModel
        ];

        // Par défaut, le premier onglet est sélectionné
        this.SelectedTab = this.Tabs.First();

        #endregion

    }

    #endregion

    #region " Méthodes "

    public void RefreshContent()
    {
        // Type patterns never match null, so a null SelectedTab falls through every case without
        // error.
        switch (SelectedTab)
        {
            // Each case calls SearchCommand through the matched concrete type and passes null as
            // the command parameter.
            case ArticlesListViewModel vm:
                vm.SearchCommand.Execute(null);
                break;

            case ArticleStockStatusViewModel vm:
                vm.SearchCommand.Execute(null);
                break;

            case StockMovementListViewModel vm:
                vm.SearchCommand.Execute(null);
                break;

            case StockLocationListViewModel vm:
                vm.SearchCommand.Execute(null);
                break;
        }
    }

    #endregion

}
