/*
 * Settings type for desktop views; adds no members to ERPViewSettings.
 */
using DRADETO.ERP.UI.Desktop.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Base
{
  public class DesktopViewSettings : ERPViewSettings
  {

  }
}
