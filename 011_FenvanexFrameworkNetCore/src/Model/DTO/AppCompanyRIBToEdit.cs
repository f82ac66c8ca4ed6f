/*
 * Carries the editable fields of one bank-account record linked to a company by AppCompanyId; Id
 * is nullable, so a record without an identifier can be represented.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppCompanyRIBToEdit
    {
        public int? Id { get; set; }
        public int? AppCompanyId { get; set; }
        public string? Name { get; set; }
        public string? Banque { get; set; }
        public string? Code { get; set; }
        public string? Guichet { get; set; }
        public string? Compte { get; set; }
        public string? Cle { get; set; }
        public string? IBAN { get; set; }
        public string? BicSwift { get; set; }
        /// <summary>
        /// Both flags start true on a new instance.
        /// </summary>
        public bool IsDefault { get; set; } = true;
        public bool IsActive { get; set; } = true;
    }
}
