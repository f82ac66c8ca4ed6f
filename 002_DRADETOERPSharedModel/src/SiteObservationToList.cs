/*
 * Holds one dated observation a user wrote about a site, plus a truncated form for lists.
 */
namespace DRADETO.ERP.Shared.Model;


public class SiteObservationToList
{
    public int Id { get; set; }
    public int SiteId { get; set; }
    public int UserId { get; set; }
    public string? UserFullName { get; set; }
    public DateTime DateObs { get; set; }
    public string Observation { get; set; } = string.Empty;
    
    public string ObservationShort
    {
        get
        {
            // Text up to 80 characters is returned as is. Longer text keeps 77 characters plus
            // "...", so the result is exactly 80.
            if (Observation.Length <= 80) return Observation;
            return Observation.Substring(0, 77) + "...";
        }
    }
}
