namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Represents a nearby site with additional calculated data.
    /// Extends <see cref="SiteToList"/> to include distance from a given reference point.
    /// </summary>
    public class SiteNearbyResult : SiteToList
    {
        /// <summary>
        /// Gets or sets the calculated distance from the reference point, in kilometers.
        /// </summary>
        public double? DistanceKm { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteNearbyResult"/> class.
        /// </summary>
        public SiteNearbyResult() { }
    }
}
