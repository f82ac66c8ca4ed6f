/*
 * Extension methods map an intervention planning state to a desktop geometry resource key through
 * InterventionVisualHelper, and to the Geometry itself from application resources. The lookup
 * yields null when the key is missing or the resource is not a Geometry.
 */
using System.Windows;
using System.Windows.Media;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Shared.Helpers;


namespace DRADETO.ERP.UI.Desktop.Extensions
{
  public static class EtatInterventionHelper
  {
    public static string GetIconName( this InterventionEtatPlanification etat)
    {
      return InterventionVisualHelper.GetDesktopGeometryKey(etat);
    }
    public static Geometry GetIconGeometry(this InterventionEtatPlanification etat)
    {
      return Application.Current.TryFindResource(InterventionVisualHelper.GetDesktopGeometryKey(etat)) as Geometry;
    }
  }
}
