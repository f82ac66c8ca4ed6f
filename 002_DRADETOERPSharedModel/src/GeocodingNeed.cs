/*
 * Holds an address awaiting coordinates, with optional site and client names, and a save result
 * carrying errors and an optional id.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class AdresseGeocodingNeed
    {
        public int AdresseId { get; set; }
        public string AdresseTxt { get; set; }
        public string CodePostal { get; set; }
        public string Ville { get; set; }
        public string CodePays { get; set; }
        public string? NomSite { get; set; }
        public string? NomClient { get; set; }
    }

    public class BaseSaveResponse
    {
        public List<string> Errors { get; set; } = new List<string>();
        public int? ResultId { get; set; }
        /// <summary>
        /// A null or empty Errors list counts as no errors.
        /// </summary>
        public bool HasErrors => Errors != null && Errors.Count > 0;
    }
}
