/*
 * Gives a short preview and a dated status phrase for one intervention's observations.
 */
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model;

public class InterventionObservationToList
{
    public string Observations { get; set; } = string.Empty;
    public int InterventionId { get; set; }
    public int SiteId { get; set; }
    public DateOnly? DatePlanifieeDebut { get; set; }
    public DateOnly? DatePlanifieeFin { get; set; }
    public DateOnly? DateIntervention { get; set; }


    /// <summary>
    /// Text longer than 80 characters is cut to 77 plus "...", so the result stays at 80: a
    /// 100-character text gives 77 characters and the dots, while a text of exactly 80 comes back
    /// whole.
    /// </summary>
    public string ObservationShort { get { return Observations.Length > 80 ? Observations.Substring(0, 77) + "..." : Observations; } }
    /// <summary>
    /// Picks one phrase by priority: the actual date first, then a planned range when both bounds
    /// are set, then an open start or an open end. With no date it returns null, and each phrase
    /// begins with a space and a bullet.
    /// </summary>
    public string DateToDisplay
    {
        get
        {
            if (DateIntervention != null)
            {
                return $" • Réalisée le {DateIntervention.Value.ToShortDateString()}";
            }
            else if (DatePlanifieeDebut != null && DatePlanifieeFin != null)
            {
                return $" • Planifiée entre le {DatePlanifieeDebut.Value.ToShortDateString()} et le {DatePlanifieeFin.Value.ToShortDateString()}";
            }
            else if (DatePlanifieeDebut != null)
            {
                return $" • Planifiée à partir du {DatePlanifieeDebut.Value.ToShortDateString()}";
            }
            else if (DatePlanifieeFin != null)
            {
                return $" • Planifiée avant le {DatePlanifieeFin.Value.ToShortDateString()}";
            }
            return null;
        }
    }
}
