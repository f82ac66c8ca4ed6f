/*
 * Per-view settings for whether Saturday and Sunday are shown; both default to visible.
 */
using DRADETO.ERP.UI.Desktop.Configuration;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Base
{
  public class InterventionCalendarViewSettings : ERPViewSettings
  {
    public bool IsSaturdayVisible { get; set; } = true;
    public bool IsSundayVisible { get; set; } = true;
  }
}
