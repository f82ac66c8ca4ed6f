/*
 * Holds the editable fields of one address: label, address text, postal code, town, country code
 * and optional coordinates. New instances start inactive.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class AdresseToEdit
    {
        public int? Id { get; set; }
        public bool IsActive { get; set; } = false;
        public string Titre { get; set; }
        public string Adresse_Txt { get; set; }
        public string Code_Postal { get; set; }
        public string Ville { get; set; }
        public string CodePays { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
