namespace DRADETO.ERP.Shared.Model
{

    public class GeocodingResult
    {
        /// <summary>
        /// Degrees are used here, and AdresseToEdit stores them as nullable doubles.
        /// </summary>
        public double Latitude { get; set; }   // Latitude en degrés
        public double Longitude { get; set; }  // Longitude en degrés
    }
}
