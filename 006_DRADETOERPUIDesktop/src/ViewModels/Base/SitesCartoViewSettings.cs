/*
 * Map view settings with an optional central point address, null by default.
 */
using DRADETO.ERP.UI.Desktop.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Base
{
  public class SitesCartoViewSettings : ERPViewSettings
  {
    public string? CentralPointAddress { get; set; }
  }
}
