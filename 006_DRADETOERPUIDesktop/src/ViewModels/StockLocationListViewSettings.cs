using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using Mapster;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Paramètres de la page liste des lieux de stockage :
  /// taille de page courante et terme de recherche.
  /// </summary>
  public class StockLocationListViewSettings : DesktopViewSettings
  {
    /// <summary>
    /// Null means no page size has been saved yet.
    /// </summary>
    public int? PageSize { get; set; }

    /// <summary>
    /// Defaults to empty rather than null, so a fresh settings record starts with no filter.
    /// </summary>
    public string SearchTerm { get; set; } = string.Empty;
  }
}
