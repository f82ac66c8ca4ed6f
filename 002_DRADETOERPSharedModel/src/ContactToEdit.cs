/*
 * Editable contact with an optional nested address, names, a type id, a role, phone numbers, an
 * email, a comment, civility and mayor flags. New instances are active, with a null Id.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ContactToEdit 
    { 
        public int? Id { get; set; } = null!;
        public bool IsActive { get; set; } = true;

		/// <summary>
		/// A full nested AdresseToEdit rather than an address id, and it may be null.
		/// </summary>
		public AdresseToEdit? Adresse { get; set; }
        public string? Nom { get; set; }
        public string? Prenom { get; set; }
        public int? Contact_Type_Id { get; set; }
        public string? Fonction { get; set; }
        public string? Telephone { get; set; }
        public string? Mobile { get; set; }
        public string? Email { get; set; }
        public string? Commentaire { get; set; }


        public string? Civilite { get; set; }
        /// <summary>
        /// IsMaire and IsAncienMaire are independent bools.
        /// </summary>
        public bool IsMaire { get; set; }
        public bool IsAncienMaire { get; set; }
    }
}
