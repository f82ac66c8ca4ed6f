using DRADETO.ERP.UI.Desktop.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Informations sur le programme (nom, version, éditeur).
  /// </summary>
  public class AboutViewModel : ERPViewModelBase
  {
    public static readonly string ViewTitle = "À propos";
    public static readonly string ViewSubtitle = "Informations sur l'application";
    /// <summary>
    /// Built anew on each read through GetGeometry, using the same InformationOutline key as
    /// IconKey, so a change to one needs the same change to the other.
    /// </summary>
    public static Geometry ViewGeometry => ApplicationExtensions.GetGeometry("InformationOutline", true);

    public AboutViewModel(IAppLogger<AboutViewModel> logger, ErpUIService uiService)
        : base(logger, uiService)
    {
      Title = ViewTitle;
      Subtitle = ViewSubtitle;
      IconKey = "InformationOutline";
    }

    public string AppName => App.AppName;
    public string AppVersion => App.AppVersion;
    public string AppCopyright => App.AppCopyright;
    public string AppCompanyName => App.AppCompanyName;
    public string AppDescription => App.AppDescription;
  }
}
